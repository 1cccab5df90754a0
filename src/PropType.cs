/// <summary>
/// Kinds of prop, in declared order: small, large and moving.
/// </summary>
public enum PropType { PropSmall, PropLarge, PropMoving }
