// What changes the life bar (ProgressionBar.ProgressUpdate); the spawn events only count obstacles.
public enum ProgressEventType { HitFront, HitBack, Dust, Star, StarMiss, PowerupBonus, PowerupLife, Fall, ObstacleFrontSpawn, ObstacleBackSpawn, ObstacleSideSpawn }
