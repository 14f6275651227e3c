/// <summary>
/// StaticHelperClassName is the generated helper class whose methods are all static (TryParseHelper).
/// </summary>
internal static class KnownClasses
{
	public static string StaticHelperClassName => HelperClassesVBToPython.TryParseHelperClassName;
}
