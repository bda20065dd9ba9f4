namespace Collections.Stacks
{
	/// <summary>
	/// Marks the private constructor of ObjectStack that only its synchronized view calls, as
	/// base(default(InternalMarker)).
	/// </summary>
	internal enum InternalMarker { }
}
