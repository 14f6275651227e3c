namespace Mono
{
	// This class is intentionally internal so that it is easier
	// to deduplicate it from multiple assemblies
	internal static class Empty<T>
	{
		/// <summary>
		/// A shared zero-length array for each T, so callers can avoid allocating new empty arrays.
		/// </summary>
		public static readonly T[] Array = new T[0];
	}
}
