// Moved out of ObstacleScript.cs so the level files compile without the gameplay; NO_OBSTACLE is the unset (zero) value.
public enum ObstacleType {NO_OBSTACLE, SQUARE, CIRCLE, TRIANGLE_UP, TRIANGLE_DOWN};
