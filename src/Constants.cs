namespace IxvoVel
{
	/// <summary>
	/// Shared settings: the server root, the layout breakpoint, and the names of the image and
	/// background files that pages load by name.
	/// </summary>
	class Constants
	{

		/// <summary>
		/// The base URI, or the address in the environment variable IXVOVEL_BASE_URI when it is set.
		/// </summary>
		public static string BaseUri = System.Environment.GetEnvironmentVariable("IXVOVEL_BASE_URI") ?? "http://api.quizservice.example/";

		/// <summary>
		/// The minimum width for tablets
		/// </summary>
		public static int tabletWidth = 450;

		/// <summary>
		/// The tags.
		/// </summary>
		public static string tags = "General";
		/// <summary>
		/// The survey image path.
		/// </summary>
		public static string surveyImgPath = "Images/Survey/";
		/// <summary>
		/// The burned background.
		/// </summary>
		public static string burnedBackground = "burned_earth.jpg";
		/// <summary>
		/// The planets background.
		/// </summary>
		public static string planetsBackground = "planets_bg.png";
		/// <summary>
		/// The game selection background.
		/// </summary>
		public static string gameSelectionBackground = "game_menu_bg.png";
		/// <summary>
		/// The space ship image.
		/// </summary>
		public static string spaceShipImage = "spaceShip.png";
		/// <summary>
		/// The locked image.
		/// </summary>
		public static string lockedImage = "locked.png";
		/// <summary>
		/// The logo image.
		/// </summary>
		public static string logoImage = "ms_logo.png";
		/// <summary>
		/// The clock image.
		/// </summary>
		public static string clockImage = "alarmClock.png";
		/// <summary>
		/// The info image.
		/// </summary>
		public static string infoImage = "info_icon.png";
		/// <summary>
		/// The dashboard background.
		/// </summary>
		public static string dashboardBackground = "dashboard_background.png";
		/// <summary>
		/// The toolbar image.
		/// </summary>
		public static string toolbarImg = "toolbar1.png";
		/// <summary>
		/// The bottom control image.
		/// </summary>
		public static string bottomControlImage = "control_down.png";
		/// <summary>
		/// The winner icon.
		/// </summary>
		public static string winnerIcon = "winner_icon.png";
		/// <summary>
		/// The puzzle icon.
		/// </summary>
		public static string puzzleIcon = "puzzle_icon.png";
		/// <summary>
		/// The level completed.
		/// </summary>
		public static string levelCompleted = "level_completed.png";
		/// <summary>
		/// The level expired.
		/// </summary>
		public static string levelExpired = "level_expired.png";
		/// <summary>
		/// The level locked.
		/// </summary>
		public static string levelLocked = "level_locked.png";
		/// <summary>
		/// The level available.
		/// </summary>
		public static string levelAvailable = "level_available.png";
		/// <summary>
		/// The submit button.
		/// </summary>
		public static string submitButton = "submitButton.png";
		/// <summary>
		/// The einstein image.
		/// </summary>
		public static string einsteinImg = "einstein.png";
		/// <summary>
		/// The results bad.
		/// </summary>
		public static string resultsBad = "resultsBad.png";
		/// <summary>
		/// The results good.
		/// </summary>
		public static string resultsGood = "resultsGood.png";
		/// <summary>
		/// The results excellent.
		/// </summary>
		public static string resultsExcellent = "resultsExcellent.png";
		/// <summary>
		/// The results top bar.
		/// </summary>
		public static string resultsTopBar = "resultsTopBar.png";
		/// <summary>
		/// The bottom bar level.
		/// </summary>
		public static string downBarLevel = "down_bar_level.png";

		/// <summary>
		/// The survey image.
		/// </summary>
		public static string surveyImage = "survey_icon.png";
		/// <summary>
		/// The prize image.
		/// </summary>
		public static string prizeImage = "prize1.png";
		/// <summary>
		/// The results list image.
		/// </summary>
		public static string resultsListImage = "results_list.png";

		/// <summary>
		/// The news image.
		/// </summary>
		public static string newsImage = "news_icon.png";
		/// <summary>
		/// The read news image.
		/// </summary>
		public static string newsImageRead = "news_icon_read.png";

		/// <summary>
		/// The surveys background.
		/// </summary>
		public static string surveysBackground = "bgSurveys.png";
		/// <summary>
		/// The grey background.
		/// </summary>
		public static string greyBackground = "bg_light_grey.png";
		/// <summary>
		/// The red background.
		/// </summary>
		public static string redBackground = "bg_red.png";
		/// <summary>
		/// The results background.
		/// </summary>
		public static string resultsBackground = "bg_results.png";
	}
}
