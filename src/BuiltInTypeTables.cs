internal static partial class BuiltInTypeTables
{
	/// <summary>
	/// BuiltInTypesByName starts empty and uses the default string comparer, so keys match by
	/// exact, case-sensitive ordinal comparison: "Int" and "int" would be separate entries. Because
	/// the field is readonly, only the reference is fixed; entries can still be added or removed.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> BuiltInTypesByName = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	/// <summary>
	/// This is a string-to-BuiltInType map, empty as declared. Dictionary.Add throws
	/// ArgumentException for a key that is already present, while the indexer setter overwrites the
	/// existing value.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> Copyright_LorriVik_g2646 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2647 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2648 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2649 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2650 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> Copyright_LorriVik_g2651 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};

	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2652 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};

	/// <summary>
	/// This list starts with no items and, unlike the dictionaries, keeps insertion order and
	/// accepts duplicate strings.
	/// </summary>
	private static readonly System.Collections.Generic.List<string> _g2653 = new System.Collections.Generic.List<string> ();

	/// <summary>
	/// LiteralSuffixes holds BuiltInTypeTables.LiteralSuffix items in the order they are added and
	/// is empty as declared.
	/// </summary>
	private static readonly System.Collections.Generic.List<LiteralSuffix> LiteralSuffixes = new System.Collections.Generic.List<BuiltInTypeTables.LiteralSuffix>()
	{
	};

	private static readonly System.Collections.Generic.List<string> _g2655 = new System.Collections.Generic.List<string>()
	{
	};

	private static readonly System.Collections.Generic.List<string> Copyright_LorriVik_g2656 = new  System.Collections.Generic.List<string>()
	{
	};

	private static readonly System.Collections.Generic.List<string> _g2657 = new System.Collections.Generic.List<string>()
	{
	};

	private static readonly System.Collections.Generic.List<string> _g2658 = new System.Collections.Generic.List<string> ();

	private static readonly System.Collections.Generic.List<string> _g2659 = new System.Collections.Generic.List<string>()
	{
	};

	/// <summary>
	/// Membership tests on this set are case-sensitive, and Add of a string already present returns
	/// false instead of throwing.
	/// </summary>
	private static readonly System.Collections.Generic.HashSet<string> _g2660 = new System.Collections.Generic.HashSet<string>()
	{
	};

	private static readonly System.Collections.Generic.HashSet<string> Copyright_LorriVik_g2661 = new System.Collections.Generic.HashSet<string>()
	{
	};

	/// <summary>
	/// This map is the same shape as BuiltInTypesByName, keyed by case-sensitive string.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2662 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};

	/// <summary>
	/// CastFunctions maps a string key to a ConversionFunction. Reading an absent key through the
	/// indexer throws KeyNotFoundException, while TryGetValue returns false; while the map is
	/// empty, every key is absent.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, ConversionFunction> CastFunctions = new System.Collections.Generic.Dictionary<string, BuiltInTypeTables.ConversionFunction>()
	{
	};

	private static readonly System.Collections.Generic.Dictionary<string, ConversionFunction> _g2664 = new System.Collections.Generic.Dictionary<string, BuiltInTypeTables.ConversionFunction>()
	{
	};

	private static readonly System.Collections.Generic.Dictionary<string, ConversionFunction> _g2665 = new System.Collections.Generic.Dictionary<string, BuiltInTypeTables.ConversionFunction>()
	{
	};

	private static readonly System.Collections.Generic.Dictionary<string, ConversionFunction> Copyright_LorriVik_g2666 = new System.Collections.Generic.Dictionary<string, BuiltInTypeTables.ConversionFunction>()
	{
	};

	private static readonly System.Collections.Generic.Dictionary<string, BuiltInType> _g2707 = new System.Collections.Generic.Dictionary<string, BuiltInType>()
	{
	};

	/// <summary>
	/// TypeCharacters has no initializer, so its reference can be assigned only in the static
	/// constructor of BuiltInTypeTables, which all parts of this partial class share; the array
	/// elements stay writable.
	/// </summary>
	private static readonly System.Char[] TypeCharacters;
}
