// In this order: Score casts threshold indices to it and StarText indexes the grade sprites by it.
public enum ScoreGrade { Perfect, Great, Good, Miss }
