// Stand-in for the REST service the IxvoVel app talks to: the entry point; Server builds the app.
QuizService.Server.Build(args).Run();
