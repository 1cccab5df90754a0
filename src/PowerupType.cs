// Obstacle ids 11-13 give Bonus (id / 11 - 1 = 0), id 22 gives Life.
public enum PowerupType { Bonus, Life }
