namespace ColorEditors
{
	/// <summary>
	/// Extended list-view style bits read and written with LVM_GETEXTENDEDLISTVIEWSTYLE (4151) and
	/// LVM_SETEXTENDEDLISTVIEWSTYLE (4150), at their Windows values.
	/// </summary>
	[System.Flags]
	internal enum ListBoxStyle
	{
		BorderSelect = 0x8000,
		DoubleBuffer = 0x10000
	}
}
