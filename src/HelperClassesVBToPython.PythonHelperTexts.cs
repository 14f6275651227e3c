internal static partial class HelperClassesVBToPython
{
    /// <summary>
    /// The name of this Python helper class.
    /// </summary>
    public static string DisposableInterfaceClassName
    {
        // Each name property returns a fixed literal, and the matching text property splices that
        // name into its generated Python so the two stay in step.
        get
        {
            return "Disposable";
        }
    }

    /// <summary>
    /// The text of this Python helper class.
    /// </summary>
    public static string DisposableInterfaceClassText
    {
        get
        {
            // The lines are joined with a bare carriage return, and the generated class has one
            // dispose method whose body is pass, so calling dispose on it does nothing.
            return "class " + DisposableInterfaceClassName + ":" + "\r" +
                "    def dispose(self):" + "\r" +
                "        pass";
        }
    }

    /// <summary>
    /// The name of this Python helper class.
    /// </summary>
    public static string RefObjectClassName
    {
        get
        {
            return "RefObject";
        }
    }

    /// <summary>
    /// The name of this Python helper class's public field.
    /// </summary>
    public static string RefArgValueFieldName
    {
        // Both RefObjectText and TryParseHelperText build the attribute name from this property,
        // so changing it here renames the attribute in the wrapper class and in every try_parse
        // method together.
        get
        {
            return "arg_value";
        }
    }

    /// <summary>
    /// The text of this Python helper class.
    /// </summary>
    public static string RefObjectText
    {
        get
        {
            return "# ----------------------------------------------------------------------------------------" + "\r" +
                "#\tCopyright © " + CopyrightInfo.CopyrightYearRange(App.ProductName) + " LorriVik, Inc." + "\r" +
                "#\tThis class can be used by anyone provided that the copyright notice remains intact." + "\r" +
                "#" + "\r" +
                "#\tThis class is used to replicate the ability to have 'ByRef' parameters in Python." + "\r" +
                "# ----------------------------------------------------------------------------------------" + "\r" +
                "class " + RefObjectClassName + ":" + "\r" +
                "    def __init__(self, ref_arg):" + "\r" +
                "        self." + RefArgValueFieldName + " = ref_arg";
        }
    }

    /// <summary>
    /// The name of this Python helper class.
    /// </summary>
    public static string TryParseHelperClassName
    {
        // TryParseHelperText uses this name as the class header it emits.
        get
        {
            return "TryParseHelper";
        }
    }

    /// <summary>
    /// The text of this Python helper class.
    /// </summary>
    public static string TryParseHelperText
    { 
        get
        {
            // Each generated try_parse method writes into result's value attribute, so result is
            // expected to be an instance of the wrapper class above. Any exception, from bad text
            // or from a result without that attribute, is caught by the bare except, which returns
            // False and leaves the attribute untouched. For example, try_parse_int("42", r) sets
            // the attribute to 42 and returns True, while try_parse_int("4.2", r) returns False.
            // try_parse_bool strips and lowercases first, so " TRUE " gives True, but "yes" raises
            // KeyError and returns False.
            return "# ----------------------------------------------------------------------------------------" + "\r" +
                "#\tCopyright © " + CopyrightInfo.CopyrightYearRange(App.ProductName) + " LorriVik, Inc." + "\r" +
                "#\tThis class can be used by anyone provided that the copyright notice remains intact." + "\r" +
                "#" + "\r" +
                "#\tThis class is used to convert some of the .NET TryParse methods to Python." + "\r" +
                "# ----------------------------------------------------------------------------------------" + "\r" +
                "class " + TryParseHelperClassName + ":" + "\r" +
                "    @staticmethod" + "\r" +
                "    def try_parse_int(s, result):" + "\r" +
                "        try:" + "\r" +
                "            result." + RefArgValueFieldName + " = int(s)" + "\r" +
                "            return True" + "\r" +
                "        except:" + "\r" +
                "            return False" + "\r" +
                "\r" +
                "    @staticmethod" + "\r" +
                "    def try_parse_float(s, result):" + "\r" +
                "        try:" + "\r" +
                "            result." + RefArgValueFieldName + " = float(s)" + "\r" +
                "            return True" + "\r" +
                "        except:" + "\r" +
                "            return False" + "\r" +
                "\r" +
                "    @staticmethod" + "\r" +
                "    def try_parse_bool(s, result):" + "\r" +
                "        try:" + "\r" +
                "            result." + RefArgValueFieldName + " = {\"true\": True, \"false\": False}[s.strip().lower()]" + "\r" +
                "            return True" + "\r" +
                "        except:" + "\r" +
                "            return False";
        }
    }
}
