/*
 * Declares the game's shared enumerations for scenes, navigation, fixtures, formations, leagues,
 * leaderboards, buildings, perks, swipes and server status. Many members carry Parseable,
 * LocalisedDescription or the standard Description attribute, each pairing the member with a
 * string that can differ from its name. Some LocalisedDescription keys are shared by more than one
 * member.
 */
using RenneVo.Tools;

using System;
using System.ComponentModel;

public enum ASQSMessageTypes {
	liveScore,
	userNotification
}

/// <summary>
/// Seven members are paired with nine-digit numeric strings through Parseable. PassShort and None
/// carry no string, so no numeric code maps to either of them.
/// </summary>
public enum AuthorisationErrors {
	[Parseable("400002035")] InvalidEmail,
	[Parseable("400002036")] WeakPass,
	[Parseable("400004019")] EmailExists,
	[Parseable("500008005")] WrongPass,
    [Parseable("500008004")] ExpiredToken,
    [Parseable("500008003")] UserDisabled,
    [Parseable("500008002")] GeneralError,
    PassShort,
	None
}

public enum Building {
	Physio,
	Scouting,
	Training,
	Stadium,
	Merchandise,
	Clinic,
	Finance,
	Bank,
	Airport
}

/// <summary>
/// Values start at 1, so 0 names no member. GoalScore_G=1 runs to Play_60Subbed=10. Play_60All is
/// pinned to 19, and StopShot_G resets the count to 11, so StopShot_G through OwnGoal take 11 to
/// 18. The result has no duplicate values, but declaration order and numeric order differ.
/// </summary>
public enum ChallengePointsCategory {
	GoalScore_G = 1,
	GoalScore_D,
	GoalScore_M,
	GoalScore_F,
	Clean_G,
	Clean_D,
	HatTrick,
	Assist,
	Starting,
	Play_60Subbed,
	Play_60All = 19,
	StopShot_G = 11,
	SubAppear,
	GoalCon_G,
	GoalCon_D,
	Yellow,
	YellowRed,
	Red,
	OwnGoal
}

public enum ChallengeViewState {
	CurrentChallenges,
	PreviousChallenges,
	FindChallenge,
	OpponentTeamView,
	UserTeamView,
	ResultsList,
	ResultsBreakdown,
	PlayerInfo
}

public enum FixtureResult {
	unknown,
	winner,
	loser,
	draw
}

/// <summary>
/// Several LocalisedDescription keys are shared: awaiting_penalties and penalties, ended and
/// closed, and awaiting_extra_time and extra_time. A key therefore does not identify a single
/// member. Parseable is given only where the paired text differs from the member name, for example
/// first_half with 1st_half and full_time with full-time.
/// </summary>
public enum FixtureStatus {
	[LocalisedDescription("unknown")]unknown,
	[LocalisedDescription("toBeDecided")]toBeDecided,
	[LocalisedDescription("not_started")]not_started,
	[LocalisedDescription("live")]live,
	[LocalisedDescription("1st")][Parseable("1st_half")]first_half,
	[LocalisedDescription("2nd")][Parseable("2nd_half")]sec_half,
	[LocalisedDescription("overtime")]overtime,
	[LocalisedDescription("1st_et")][Parseable("1st_extra")]first_extra,
	[LocalisedDescription("2nd_et")][Parseable("2nd_extra")]sec_extra,
	[LocalisedDescription("penalties")]awaiting_penalties,
	[LocalisedDescription("penalties")]penalties,
	[LocalisedDescription("paused")]pause,
	[LocalisedDescription("extra_time")]awaiting_extra_time,
	[LocalisedDescription("interrupted")]interrupted,
	[LocalisedDescription("postponed")]postponed,
	[LocalisedDescription("delayed")]delayed,
	[LocalisedDescription("canceled")]canceled,
	[LocalisedDescription("ended")]ended,
	[LocalisedDescription("ended")]closed,
	[LocalisedDescription("half_time")]halftime,
	[LocalisedDescription("fulltime")][Parseable("full-time")]full_time,
	[LocalisedDescription("extra_time")]extra_time
}

public enum FormationState {
	current,
	available,
	unavailable,
	locked
}

/// <summary>
/// Description holds the dashed shape that an identifier cannot contain, for example F433 with
/// 4-3-3.
/// </summary>
public enum Formations {
	[Description("4-3-3")]F433,
	[Description("4-4-2")]F442,
	[Description("3-5-2")]F352,
	[Description("4-5-1")]F451,
	[Description("3-4-3")]F343,
	[Description("5-4-1")]F541,
	[Description("5-3-2")]F532
}

public enum FrontEnd_Stage {
	production,
	alpha,
	beta,
	testing,
	dev
}

public enum FrontEnd_Status {
	latest,
	upgradeAvailable,
    /// <summary>
    /// The Parseable string is spelled differently from the member name, so this member is paired
    /// with that spelling rather than with its own name.
    /// </summary>
    [Parseable("depreciated")]deprecated
}

public enum LeaderboardFacebookGlobal {
	Facebook,
	Global
}

/// <summary>
/// Both Description strings differ from the member names, for example Season with pseasons.
/// </summary>
public enum LeaderboardScope {
    [Description("pseasons")]Season,
    [Description("prounds")]Round
}

public enum LeaderboardType {
	[Description("highest")]Highest,
	[Description("average")]Average
}

public enum Leagues {
	[LocalisedDescription("league_ger")]Bundesliga_Ger,
	[LocalisedDescription("league_span")]LaLiga_Spn,
	[LocalisedDescription("league_fren")]Ligue1_Frn,
	[LocalisedDescription("league_eng")]PremierLeague_Eng,
	[LocalisedDescription("league_ital")]SerieA_Itl,
	[LocalisedDescription("league_dut")]Eredivisie_Net,
	[LocalisedDescription("league_port")]Liga_Por,
	[LocalisedDescription("league_europa")]EuropaLg,
    [LocalisedDescription("league_champ")]ChampionsLg
}

public enum MarketSorting {
	ClubName,
	PlayerName,
	Price
}

public enum NavigationState {
	Default,
	Challenges_Previous,
	Challenges_Current,
	Challenges_Finder,
	Challenges_TeamUser,
	Challenges_TeamOpponent,
	Challenges_ResultsList,
	Challenges_ResultsBreakdown,
	Player_Info,
	MyUserProfile,
	OtherUserProfile
}

/// <summary>
/// Values are set explicitly from 1 to 16, so 0 names no member.
/// </summary>
public enum NotificationScenes {
    LandingPage = 1,
    TeamSelect = 2,
    Map = 3,
    PlayerMarket = 4,
    WheelMiniGame = 5,
    Challenges_CurrentChallenges = 6,
    Challenges_FindChallenge = 7,
    Challenges_TeamView = 8,
    Challenges_PreviousChallenges = 9,
    Challenges_ResultsList = 10,
    Challenges_ResultsBreakdown = 11,
    Challenges_PlayerInformation = 12,
    Leaderboard = 13,
    Profile = 14,
    Settings = 15,
    Shop = 16
}

public enum OrientationState {
	AutoRotate,
	Landscape,
	Portrait
}

public enum Perks {
	[LocalisedDescription("physio_team")]physioTeam,
	[LocalisedDescription("scouting_team")]scoutingTeam,
	[LocalisedDescription("training_complex")]trainingComplex,
	[LocalisedDescription("stadium")]stadium,
	[LocalisedDescription("merch_store")]merchandiseStore,
	[LocalisedDescription("med_team")]medicalTeam,
	[LocalisedDescription("finance_team")]financeTeam
}

public enum SolmebexEvent {
	Game_Started,
	Open_PlayerMarket
}

public enum SolmebexScenes {
	Landing,
	Map,
	Challenges,
	TeamSelection,
	PlayerMarket,
	Leaderboard,
	MiniGame,
	Profile,
	Settings,
    Help,
	Shop,
	About,
    FootballInfo
}

public enum ServerState {
	ok,
	down,
    /// <summary>
    /// The Parseable string is spelled differently from the member name, so this member is paired
    /// with that spelling rather than with its own name.
    /// </summary>
    [Parseable("maintenence")]maintenance
}

public enum Swipe {
  None,
  Up,
  Down,
  Left,
  Right,
  UpLeft,
  UpRight,
  DownLeft,
  DownRight
}

public enum TeamModificationLevel {
	NoModifcation,
	FullModification
};

public enum TeamPosition {
	[LocalisedDescription("forward")]Forward,
	[LocalisedDescription("midfielder")]Midfield,
	[LocalisedDescription("defender")]Defence,
	[LocalisedDescription("goalkeeper")]Goalkeeper,
	Bench
}

public enum WinningsFooter {
	None,
	Half,
	Full
}
