/// <summary>
/// An internal class with no members, fields or behaviour of its own.
/// </summary>
internal class EmptyMarker {
}
