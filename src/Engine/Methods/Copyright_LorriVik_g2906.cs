using System;
using System.Collections.Generic;

/// <summary>
/// What the header of the method, property or operator being converted declares: its kind, name,
/// modifiers, parameter text and return type. _g3830 (MethodState) converts the header and body
/// from these.
/// </summary>
internal class Copyright_LorriVik_g2906
{
    public string _g2923 = "";
    public bool Copyright_LorriVik_g401;
    public bool _g403;
    public bool _g2925;
    public bool _g2924;
    public bool _g167;

    public string _g2910 = "";
    public bool _g2913;
    public bool _g2912;
    public bool Copyright_LorriVik_g2911;
    public bool Copyright_LorriVik_g2916;
    public bool _g2915;

    public string Copyright_LorriVik_g2921 = "";
    public int _g2937;
    public List<string> _g2922 = new List<string>();

    public string _g2918 = "";
    public string _g2920 = "";
    public string _g2919 = "";
    public string _g2933 = "";
    public string _g2935 = "";
    public string Copyright_LorriVik_g2936 = "";
    public bool _g2254;
    /// <summary>
    /// The value a path that sets no result returns: the default of the return type.
    /// </summary>
    public string _g2952 = "None";
    /// <summary>
    /// The variable that holds the result while the body runs (temp + name), or "" when the
    /// body needs none.
    /// </summary>
    public string _g2909 = "";

    public bool _g2917;
    public bool _g2938;
    public bool _g2939;
    public bool _g2940;
    public bool _g2930;
    public bool Copyright_LorriVik_g2931;
    public string _g2914 = "";
    public string _g2932 = "";

    /// <summary>
    /// A copy that can be changed without changing this one.
    /// </summary>
    public Copyright_LorriVik_g2906 _g738
    {
        get
        {
            var copy = (Copyright_LorriVik_g2906)MemberwiseClone();
            copy._g2922 = new List<string>(_g2922);
            return copy;
        }
    }

    /// <summary>
    /// Reads the header line. Members of a module are shared unless they belong to an interface
    /// or to a type nested in the module (suppressShared).
    /// </summary>
    public void Copyright_LorriVik_g2941(string line, string accessModifier, bool inInterface, bool suppressShared, bool inModule)
    {
        ReadHeader(line);
        _g2910 = accessModifier;
        _g2913 = inInterface;
        if (inModule && !inInterface && !suppressShared)
            _g167 = true;
    }

    public void _g2953(string typeName)
    {
        _g2933 = typeName;
        _g2952 = TypeDefaults.DefaultValue(typeName, _g2920, false);
    }

    /// <summary>
    /// Sets the kind, name and modifier flags from the words before the parameter list, for example
    /// "Public Overrides Function Foo(...)" or "Shared Operator +(...)". Sub New is the constructor.
    /// </summary>
    protected void ReadHeader(string line)
    {
        string head = line.Trim();
        int paren = head.IndexOf('(');
        if (paren > -1)
            head = head.Substring(0, paren);
        string[] words = head.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        _g2923 = "";
        Copyright_LorriVik_g401 = _g403 = _g2925 = _g2924 = _g167 = false;
        _g2912 = Copyright_LorriVik_g2911 = Copyright_LorriVik_g2916 = _g2915 = false;
        for (int i = 0; i < words.Length; i++)
        {
            string word = words[i];
            if (Is(word, Keywords.Shared))
                _g167 = true;
            else if (Is(word, Keywords.Overrides))
                _g2912 = true;
            else if (Is(word, Keywords.Overridable))
                Copyright_LorriVik_g2916 = true;
            else if (Is(word, Keywords.NotOverridable))
                Copyright_LorriVik_g2911 = true;
            else if (Is(word, Keywords.MustOverride))
                _g2915 = true;
            else if (Is(word, Keywords.Function) || Is(word, Keywords.Sub) || Is(word, Keywords.Property) || Is(word, Keywords.Operator))
            {
                Copyright_LorriVik_g401 = Is(word, Keywords.Function);
                _g403 = Is(word, Keywords.Property);
                _g2925 = Is(word, Keywords.Operator);
                // An operator's name is its symbol or keyword, which may stand right before "(".
                _g2923 = _g2925 ? string.Join(" ", words, i + 1, words.Length - i - 1) : (i + 1 < words.Length ? words[i + 1] : "");
                _g2924 = Is(word, Keywords.Sub) && Is(_g2923, "New");
                return;
            }
        }
    }

    private static bool Is(string word, string keyword) => string.Equals(word, keyword, StringComparison.OrdinalIgnoreCase);
}
