/// <summary>The game's scenes; ToString() gives the name of the scene that is loaded.</summary>
public enum Scenes { MainMenu, LevelSelection, LoadingScreen, GamePlay }

public enum GameMode { LevelMode, SurvivalMode }

public enum SoundType { MenusMusic, GamePlayMusic, ButtonPressed }

/// <summary>The kind of ad that the settings give a scene.</summary>
public enum AdTypes { Interstitial, Video }
