// The User values mark levels made in the editor; Relax has no damage and no falling.
public enum GameDifficulty { Normal, Hard, UserNormal, UserHard, Relax }
