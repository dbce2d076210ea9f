/*
 * Builds a survey question page entirely in code from the SurveyQuestionModel placed in
 * BindingContext. It loads that question's answers and shows them as tappable single-choice cells
 * (type 1) or as cells with a switch for multiple choice (type 2). On submit it gathers the chosen
 * answer IDs into a string and posts it. Depending on the result and the question's position, it
 * then opens the next question page, shows statistics, or returns to the survey screen. The fields
 * carry state from OnAppearing to the submit handler: question and answers are loaded on appearing
 * and read on submit, and _userTapped blocks overlapping submits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxvoVel.Models;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxvoVel.Views.Survey
{
	public partial class SurveyQuestion : ContentPage
	{
		/// <summary>
		/// Set while a submit is being handled, so further taps on the submit image return at once
		/// until the handler clears it at its end.
		/// </summary>
		bool _userTapped;
		/// <summary>
		/// Created hidden in the constructor, placed over the page content in OnAppearing, and
		/// shown by the submit handler while it works.
		/// </summary>
		private ActivityIndicator activity;

		/// <summary>
		/// Number of answers loaded for the current question; it is used only inside the
		/// explanation text.
		/// </summary>
		int noOfAnswers = 0;
		/// <summary>
		/// The answer sent on submit. For type 1 it is a single AnswerID set by a tap; for type 2
		/// it is a comma-joined list of IDs built on submit. An empty value means nothing was
		/// chosen and triggers an alert instead of a post.
		/// </summary>
		string studentAnswer = string.Empty;

		SurveyQuestionModel question = new SurveyQuestionModel();
		/// <summary>
		/// Serves both as the ListView's ItemsSource and as the list scanned on submit. The switch
		/// binding on IsToggled is two-way by default, so toggling writes IsSelected back onto
		/// these same objects.
		/// </summary>
		List<SurveyQuestionAnswersModel> answers = new List<SurveyQuestionAnswersModel>();

		public SurveyQuestion()
		{
			InitializeComponent();

			// Created here so it already exists when OnAppearing adds it to the grid; it starts
			// hidden and not running.
			activity = new ActivityIndicator()
			{
				IsRunning = false,
				IsVisible = false,
				Color = Color.White,
				HorizontalOptions = LayoutOptions.Center
			};
		}

		/// <summary>
		/// The whole layout is built here rather than in XAML. Each appearance reloads the answers
		/// and replaces Content with a new tree.
		/// </summary>
		protected async override void OnAppearing()
		{
			base.OnAppearing();

			Image imgArrowDown1 = new Image { WidthRequest = 14, HeightRequest = 14, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Source = "arrowDown.png" };
			Image imgArrowDown2 = new Image { WidthRequest = 14, HeightRequest = 14, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End };
			// Only the lower arrow varies by platform. It sits over the page background, which is
			// set to a lighter color on Android at the end of this method.
			if(Device.OS == TargetPlatform.Android)
			{
				imgArrowDown2.Source = "arrowDownBlack.png";
			}
			else
			{
				imgArrowDown2.Source = "arrowDown.png";
			}

			// Callers must set BindingContext to the question before the page appears, as the
			// submit handler does for the next question page.
			question = (SurveyQuestionModel)this.BindingContext;

			#region CHECK IF QUESTION IS FINISHED 
			// A finished question sends the user modally to the survey screen and drops this page
			// from the stack, so no answers are loaded.
			if (question.IsFinished)
			{
				await this.Navigation.PushModalAsync(new Master.MainSurvey());
				this.Navigation.RemovePage(this);
				return;
			}
			#endregion

			// Answers are fetched by exercise type and question ID. Their count feeds the
			// explanation, e.g. 4 answers gives "part1 4 part2".
			this.answers = await App.surveyManager.GetNextQuestionAnswers(question.ExerciseType, question.QuestionID);
			noOfAnswers = answers.Count;

			var cvAnswers = new StackLayout() { HorizontalOptions = LayoutOptions.Center };
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				((VisualElement)cvAnswers).WidthRequest = Constants.tabletWidth;
			}

			Label lblExplain = new Label()
			{
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 13
			};

			// Type 1 is single choice and type 2 is multiple choice. Any other type leaves
			// cvAnswers empty and lblExplain without text.
			if (question.ExerciseType == 1)
			{
				lblExplain.Text = Resx.AppResources.lblExplainScPart1 + " " + noOfAnswers.ToString() + " " + Resx.AppResources.lblExplainScPart2;

				// Builds each answer cell: a dark frame holding an image, shown only when HasImage
				// is true, above a label bound to Answer.
				var dataTemplate = new DataTemplate(() =>
				{
					Frame frame = new Frame
					{
						Padding = 8,
					};

					Label lbl = new Label()
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						FontSize = 13,
					};
					lbl.SetBinding(Label.TextProperty, "Answer");
					frame.BackgroundColor = Color.FromHex("#636466");
					lbl.TextColor = Color.FromHex("#F7F7F7");

					// Android cells get a shadow and a 1-unit side margin; other platforms get no
					// shadow and no side margin.
					if (Device.OS == TargetPlatform.Android)
					{
						frame.HasShadow = true;
						frame.Margin = new Thickness(1, 2, 1, 2);
					}
					else
					{
						frame.HasShadow = false;
						frame.Margin = new Thickness(0, 2, 0, 1);
					}

					StackLayout stackLayout = new StackLayout()
					{
						Padding = 4
					};
					ContentView imgContainer = new ContentView();
					ContentView lblContainer = new ContentView();
					Label contentLbl = new Label();
					contentLbl.SetBinding(Label.TextProperty, "Image");

					Image img = new Image()
					{
						WidthRequest = 120,
						HeightRequest = 100,
						HorizontalOptions = LayoutOptions.CenterAndExpand
					};
					img.SetBinding(Image.SourceProperty, "Image");

					imgContainer.Content = img;
					imgContainer.SetBinding(ContentView.IsVisibleProperty, "HasImage");

					stackLayout.Children.Add(imgContainer);
					lblContainer.Content = lbl;
					stackLayout.Children.Add(lblContainer);

					frame.Content = stackLayout;

					return new Renders.CustomCell { View = frame };
				});

				ListView listViewAnswers = new ListView
				{
					ItemsSource = answers,
					ItemTemplate = dataTemplate,

					HasUnevenRows = true,
					SeparatorVisibility = SeparatorVisibility.None
				};


				listViewAnswers.BackgroundColor = Color.Transparent;
				// Tapping a row records its AnswerID, so the last tap wins. The value stays set
				// until the page is rebuilt or submitted.
				listViewAnswers.ItemTapped += (object sender, ItemTappedEventArgs args) =>
				{
					var answer = args.Item as SurveyQuestionAnswersModel;

					studentAnswer = answer.AnswerID.ToString();
				};

				cvAnswers.Children.Add(listViewAnswers);
			}
			else if (question.ExerciseType == 2)
			{
				lblExplain.Text = Resx.AppResources.lblExplainMcPart1 + " " + noOfAnswers.ToString() + " " + Resx.AppResources.lblExplainMcPart2;

				// Same cell layout as type 1, except the label sits in a horizontal row after a
				// Switch bound to the answer's IsSelected.
				var dataTemplate = new DataTemplate(() =>
				{
					Frame frame = new Frame
					{
						Padding = new Thickness(8)
					};

					Label lbl = new Label()
					{
						HorizontalOptions = LayoutOptions.StartAndExpand,
						FontSize = 13
					};
					lbl.SetBinding(Label.TextProperty, "Answer");
					frame.BackgroundColor = Color.FromHex("#636466");
					lbl.TextColor = Color.FromHex("#F7F7F7");

					if (Device.OS == TargetPlatform.Android)
					{
						frame.HasShadow = true;
						frame.Margin = new Thickness(1, 3, 1, 3);
					}
					else
					{
						frame.HasShadow = false;
						frame.Margin = new Thickness(0, 3, 0, 1);
					}

					StackLayout stackLayout = new StackLayout()
					{
						Padding = 4
					};
					ContentView imgContainer = new ContentView();
					ContentView lblContainer = new ContentView();
					Label contentLbl = new Label();
					contentLbl.SetBinding(Label.TextProperty, "Image");

					Image img = new Image()
					{
						WidthRequest = 120,
						HeightRequest = 100,
						HorizontalOptions = LayoutOptions.CenterAndExpand
					};
					img.SetBinding(Image.SourceProperty, "Image");

					imgContainer.Content = img;
					imgContainer.SetBinding(ContentView.IsVisibleProperty, "HasImage");
					stackLayout.Children.Add(imgContainer);

					lblContainer.Content = lbl;
					Switch switchPicker = new Switch { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };
					switchPicker.SetBinding(Switch.IsToggledProperty, "IsSelected");

					StackLayout stackLayoutSwitch = new StackLayout { Orientation = StackOrientation.Horizontal };
					stackLayoutSwitch.Children.Add(switchPicker);
					stackLayoutSwitch.Children.Add(lblContainer);

					stackLayout.Children.Add(stackLayoutSwitch);

					frame.Content = stackLayout;

					return new Renders.CustomCell { View = frame };
				});

				ListView listViewAnswers = new ListView
				{
					ItemsSource = answers,
					ItemTemplate = dataTemplate,

					HasUnevenRows = true,
					SeparatorVisibility = SeparatorVisibility.None
				};

				listViewAnswers.BackgroundColor = Color.Transparent;
				// The tap only clears the row selection so that no highlight stays. The actual
				// choice is held in each switch's IsSelected.
				listViewAnswers.ItemTapped += (sender, e) =>
				{
					if (e.Item == null)
					{
						return;
					}

					((ListView)sender).SelectedItem = null;
				};
				cvAnswers.Children.Add(listViewAnswers);
			}

			//QUESTION TITLE
			Label lblQuestionTitle = new Label() { Text = question.SurveyTitle, HorizontalOptions = LayoutOptions.Center, FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White };
			ContentView cvtitle = new ContentView() { Content = lblQuestionTitle, Margin = new Thickness(0, 5, 0, 0), HorizontalOptions = LayoutOptions.Center };

			//QUESTION
			Label lblQuestion = new Label() { Text = question.Question, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = Color.White, FontSize = 13 };

			//CONTAINER
			var container = new StackLayout() { VerticalOptions = LayoutOptions.Start, Padding = 2 };
			container.Children.Add(cvtitle);
			container.Children.Add(lblQuestion);

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				((VisualElement)container).WidthRequest = Constants.tabletWidth;
			}

			// Question title and text share a 270-high scroll area, so long text scrolls there
			// instead of pushing the answers down.
			var scrollTop = new ScrollView() { BackgroundColor = Color.FromHex("#38346B"), HeightRequest = 270, Content = container };

			Image imgSubmit = new Image
			{
				WidthRequest = 60,
				HeightRequest = 60,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = Constants.submitButton
			};
			// The submit image acts as the button; its tap runs OnButtonSubmitClicked.
			var gestureImgSubmit = new TapGestureRecognizer();
			gestureImgSubmit.Tapped += OnButtonSubmitClicked;
			imgSubmit.GestureRecognizers.Add(gestureImgSubmit);

			//BOTTOM BAR ROW
			Image heroImgPlayGame = new Image()
			{
				Source = "hero_box_" + Helpers.Settings.HeroImage + ".png",
				BackgroundColor = Color.FromHex(Helpers.Settings.HairColor),
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// The user name is shown with a leading "#" beside the hero image, which uses the hair
			// color from settings as its background.
			Label lblUserName = new Label { Text = "#" + Helpers.Settings.UserName, VerticalOptions = LayoutOptions.Center, FontSize = 13 };
			StackLayout stackLayoutHeroExp = new StackLayout { Orientation = StackOrientation.Horizontal };
			stackLayoutHeroExp.Children.Add(heroImgPlayGame);
			stackLayoutHeroExp.Children.Add(lblUserName);

			// Shows position as current over total, e.g. "3/10".
			Label lblProgress = new Label { Text = question.CurrentQuestion.ToString() + "/" + question.NumberOfQuestions.ToString(), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 13 };

			// The first column stretches for the hero and name, while the progress text and submit
			// image take only the width they need.
			Grid gridBottomBar = new Grid() { ColumnSpacing = 8 };
			gridBottomBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			gridBottomBar.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } };
			gridBottomBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			gridBottomBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
		
			gridBottomBar.Children.Add(stackLayoutHeroExp, 0, 0);
			gridBottomBar.Children.Add(lblProgress, 1, 0);
			gridBottomBar.Children.Add(imgSubmit, 2, 0);

			ProgressBar progressBar = new ProgressBar();
			// Animates to the fraction from LoadProgressBar over 250 ms, e.g. question 3 of 10
			// gives 0.3. The rest of the page is assembled only after this finishes.
			await progressBar.ProgressTo(LoadProgressBar(question.CurrentQuestion, question.NumberOfQuestions), 250, Easing.Linear);

			StackLayout stackBarBottom = new StackLayout()
			{
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.White
			};
			stackBarBottom.Children.Add(progressBar);
			stackBarBottom.Children.Add(gridBottomBar);

			//MEDIUM CONTIANER
			var containerBox = new StackLayout()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(8, 0),
			};

			containerBox.Children.Add(lblExplain);
			containerBox.Children.Add(cvAnswers);
			containerBox.Children.Add(imgArrowDown2);

			//SURVEY
			var survey = new StackLayout()
			{
				Spacing = 0,
				Padding = 0,
				BackgroundColor = Color.FromHex("#38346B"),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			survey.Children.Add(scrollTop);
			survey.Children.Add(imgArrowDown1);

			//CONTAINER
			var containers = new StackLayout()
			{
				Spacing = 10
			};
			containers.Children.Add(survey);
			containers.Children.Add(containerBox);
			containers.Children.Add(stackBarBottom);

			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.Transparent
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.Children.Add(containers, 0, 0);
			// The indicator shares the single grid cell with the content and is added after it, so
			// it is drawn on top.
			grid.Children.Add(activity, 0, 0);
			Content = grid;

			if (Device.OS == TargetPlatform.Android)
			{
				Content.BackgroundColor = Color.FromHex("#EAEBED");
			}
			else
			{
				Content.BackgroundColor = Color.FromHex("#ADAFB2");
			}
		}

		async void OnButtonSubmitClicked(object sender, EventArgs e)
		{
			// Ignores taps while an earlier submit is still running.
			if (_userTapped)
				return;

			_userTapped = true;

			activity.IsRunning = true;
			activity.IsVisible = true;

			// When offline, the indicator shows for 500 ms and then a modal no-network page opens.
			// Nothing is posted, and the flag is cleared at the end.
			if (!CrossConnectivity.Current.IsConnected) //NO NET
			{
				activity.IsRunning = true;
				activity.IsVisible = true;

				await Task.Delay(500);

				activity.IsRunning = false;
				activity.IsVisible = false;

				await this.Navigation.PushModalAsync(new NoNetworkConnection());
			}
			else
			{
				// Multiple choice rebuilds studentAnswer on every submit from the IsSelected
				// flags, so switched-off answers drop out. With IDs 3 and 7 on, it becomes "3,7".
				if (question.ExerciseType == 2) 
				{
					studentAnswer = string.Empty;
					IList<string> selectedItems = new List<string>();

					foreach (SurveyQuestionAnswersModel answer in answers)
					{
						if (answer.IsSelected == true)
						{
							selectedItems.Add(answer.AnswerID.ToString());
						}
					}

					if (selectedItems.Count > 0)
					{
						studentAnswer = selectedItems.Aggregate((a, x) => a + "," + x).Trim();
					}
				}							

				// Reached with an empty value when a type 1 row was never tapped, or when no type
				// 2 switch is on.
				if(studentAnswer == string.Empty)
				{
					await DisplayAlert(Resx.AppResources.lblInformation, Resx.AppResources.lblNoAnswerSelection, "OK");
				}
				else
				{
					SurveyStudentAnswerModel studentAnswerModel = new SurveyStudentAnswerModel();
					// StudentID is kept as a string in settings. A non-numeric value makes
					// Int32.Parse throw a FormatException.
					studentAnswerModel.StudentID = Int32.Parse(Helpers.Settings.StudentID);
					studentAnswerModel.SurveyID = question.SurveyID;
					studentAnswerModel.SurveyExerciseID = question.SurveyExerciseID;
					studentAnswerModel.QuestionID = question.QuestionID;
					studentAnswerModel.Answer = studentAnswer.Trim();

					string insertStudentAnswerRes = await App.surveyManager.PostStudentAnswer(studentAnswerModel);

					// Only the exact string "Success" counts as a saved answer. Any other reply
					// shows a generic error and keeps the user on this question.
					if (insertStudentAnswerRes == "Success")
					{
						// On the last question, a one-question single-choice survey shows its
						// statistics. Every other case replaces the app's main page with the
						// survey screen.
						if (question.CurrentQuestion == question.NumberOfQuestions)
						{
							if (question.NumberOfQuestions == 1 && question.ExerciseType == 1)
							{
								SurveyStatistics statisticsPage = new SurveyStatistics();
								IList<SurveyStatisticsModel> surveyStatistics = await App.surveyManager.GetSurveyStatistics(question.SurveyID, question.QuestionID, question.SurveyExerciseID);
								statisticsPage.BindingContext = surveyStatistics;

								await this.Navigation.PushAsync(statisticsPage);
								this.Navigation.RemovePage(this);							
							}
							else
							{
								//NAVIGATE TO SURVEY PAGE
								Application.Current.MainPage = new Views.Master.MainSurvey();
							}							
						}
						else
						{
							// Otherwise the next question for this survey and student is fetched
							// and bound to a new page. This page is then removed, so going back
							// skips the answered question.
							SurveyQuestion questionPage = new SurveyQuestion();

							SurveyQuestionModel nextQuestion = new SurveyQuestionModel();
							nextQuestion = await App.surveyManager.GetNextQuestion(question.SurveyID.ToString(), Helpers.Settings.StudentID);
							questionPage.BindingContext = nextQuestion;

							await this.Navigation.PushAsync(questionPage); //NAVIGATE TO QUESTION PAGE
							this.Navigation.RemovePage(this);
						}
					}
					else
					{
						await DisplayAlert(Resx.AppResources.lblInformation, "ERROR WHEN TRY TO SUBMIT THE QUESTION", "OK");
					}
				}
			}

			// Runs on every path, including after navigation and after alerts, so the indicator
			// hides and submits are allowed again.
			activity.IsRunning = false;
			activity.IsVisible = false;
			_userTapped = false;
		}

		/// <summary>
		/// Returns the share of questions reached, e.g. 2 of 5 gives 0.4. A total of zero or less
		/// returns 0 rather than dividing.
		/// </summary>
		double LoadProgressBar(int currentQuestion, int totalQuestions)
		{
			double preogress = 0;

			if (totalQuestions > 0)
			{
				preogress = (double)currentQuestion / (double)totalQuestions;
			}

			return preogress;
		}
	}
}
