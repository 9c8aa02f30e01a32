namespace Core
{
	/// <summary>
	/// How EnumUtils.ToList orders an enum's values.
	/// </summary>
	public enum EnumSortType
	{
		None,
		ByDescription,
		ByDescriptionAsNumeric
	}
}
