/*
 * Holds paired samples for VB-to-Python conversion: for each Sample value, a VB source snippet and
 * the Python text it should become. DisplayedName turns a value into a readable label.
 * GetSourceAndTarget returns both strings through out parameters by calling one private builder
 * pair. The builders keep no state, so the public methods can be called in any order and as often
 * as needed. In both strings each line ends with a lone carriage return ("\r"), not "\r\n"; VB
 * lines are tab-indented and Python lines use four spaces. Values not matched by a case give empty
 * strings from both public methods.
 */
using System;

public static class Samples
{

  /// <summary>
  /// Returns the label for a sample. Labels differ from member names where spaces or symbols are
  /// wanted: ForLoops gives "For Loops" and TryCatchFinally gives "Try-Catch-Finally". The IfElse
  /// and TypeComparisonAndCasting labels contain a doubled ampersand as written.
  /// </summary>
  public static string DisplayedName(Sample sample)
  {
    // Any integer cast to Sample that matches no case falls to the default branch, not just named
    // values.
    switch (sample)
    {
      case Sample.Arrays:
          {
            return "Arrays";
          }
      case Sample.Collections:
          {
            return "Collections";
          }
      case Sample.Delegates:
          {
            return "Delegates";
          }
      case Sample.Enums:
          {
            return "Enums";
          }
      case Sample.ForLoops:
          {
            return "For Loops";
          }
      case Sample.GarbageInput:
          {
            return "Garbage Input";
          }
      case Sample.IfElse:
          {
            return "If/Else && If Operator";
          }
      case Sample.Inheritance:
          {
            return "Inheritance";
          }
      case Sample.Interfaces:
          {
            return "Interfaces";
          }
      case Sample.LegacyFunctionReturnStyle:
          {
            return "Legacy Function Return Style";
          }
      case Sample.LineContinuations:
          {
            return "Line Continuations";
          }
      case Sample.Modules:
          {
            return "Modules";
          }
      case Sample.NamedArguments:
          {
            return "Named Arguments";
          }
      case Sample.OperatorOverloading:
          {
            return "Operator Overloading";
          }
      case Sample.OptionalParameters:
          {
            return "Optional Parameters";
          }
      case Sample.Properties:
          {
            return "Properties";
          }
      case Sample.SelectCase:
          {
            return "Select Case";
          }
      case Sample.StringFunctions:
          {
            return "String Functions";
          }
      case Sample.StringLiterals:
          {
            return "String Literals";
          }
      case Sample.TryCatchFinally:
          {
            return "Try-Catch-Finally";
          }
      case Sample.TypeComparisonAndCasting:
          {
            return "Type Comparison && Casting";
          }
      case Sample.WhileLoops:
          {
            return "While Loops";
          }
      default:
          {
            return "";
          }
    }
  }

  /// <summary>
  /// Sets both outputs from one matching builder pair. C# requires every out parameter to be
  /// assigned before each return, so every case, including default, writes both. The case set
  /// matches the 22 values labelled by DisplayedName. A new Sample member needs a case in both
  /// switches, or it gets an empty label, source and target.
  /// </summary>
  public static void GetSourceAndTarget(Sample sample, out string source, out string target)
  {
    switch (sample)
    {
      case Sample.Arrays:
          {
            source = ArraysSource();
            target = ArraysTarget();
            return;
          }
      case Sample.Delegates:
          {
            source = DelegatesSource();
            target = DelegatesTarget();
            return;
          }
      case Sample.Enums:
          {
            source = EnumsSource();
            target = EnumsTarget();
            return;
          }
      case Sample.ForLoops:
          {
            source = ForLoopsSource();
            target = ForLoopsTarget();
            return;
          }
      case Sample.GarbageInput:
          {
            source = GarbageInputSource();
            target = GarbageInputTarget();
            return;
          }
      case Sample.IfElse:
          {
            source = IfElseSource();
            target = IfElseTarget();
            return;
          }
      case Sample.Inheritance:
          {
            // The Inheritance value maps to builders named InheritanceKeywords, so here the method
            // names do not follow the enum member name.
            source = InheritanceKeywordsSource();
            target = InheritanceKeywordsTarget();
            return;
          }
      case Sample.Interfaces:
          {
            source = InterfacesSource();
            target = InterfacesTarget();
            return;
          }
      case Sample.LegacyFunctionReturnStyle:
          {
            source = LegacyFunctionReturnStyleSource();
            target = LegacyFunctionReturnStyleTarget();
            return;
          }
      case Sample.LineContinuations:
          {
            source = LineContinuationsSource();
            target = LineContinuationsTarget();
            return;
          }
      case Sample.Modules:
          {
            source = ModulesSource();
            target = ModulesTarget();
            return;
          }
      // Collections is out of alphabetical order here; case order in a switch has no effect on
      // which branch runs.
      case Sample.Collections:
          {
            source = CollectionsSource();
            target = CollectionsTarget();
            return;
          }
      case Sample.NamedArguments:
          {
            source = NamedArgumentsSource();
            target = NamedArgumentsTarget();
            return;
          }
      case Sample.OperatorOverloading:
          {
            source = OperatorOverloadingSource();
            target = OperatorOverloadingTarget();
            return;
          }
      case Sample.OptionalParameters:
          {
            source = OptionalParametersSource();
            target = OptionalParametersTarget();
            return;
          }
      case Sample.Properties:
          {
            source = PropertiesSource();
            target = PropertiesTarget();
            return;
          }
      case Sample.SelectCase:
          {
            source = SelectCaseSource();
            target = SelectCaseTarget();
            return;
          }
      case Sample.StringFunctions:
          {
            source = StringFunctionsSource();
            target = StringFunctionsTarget();
            return;
          }
      case Sample.StringLiterals:
          {
            source = StringLiteralsSource();
            target = StringLiteralsTarget();
            return;
          }
      case Sample.TryCatchFinally:
          {
            source = TryCatchFinallySource();
            target = TryCatchFinallyTarget();
            return;
          }
      case Sample.TypeComparisonAndCasting:
          {
            source = TypeComparisonAndCastingSource();
            target = TypeComparisonAndCastingTarget();
            return;
          }
      case Sample.WhileLoops:
          {
            source = WhileLoopsSource();
            target = WhileLoopsTarget();
            return;
          }
      default:
          {
            // Unmatched values give two empty strings instead of throwing, so an unknown value and
            // an empty sample look the same to the caller.
            source = "";
            target = "";
            return;
          }
    }
  }

  /// <summary>
  /// VB escapes a quote inside a literal by doubling it. The C# text \"\"\"\"\"\" is the VB literal
  /// """""", which holds two quote characters. Backslash has no special meaning in VB, so \"\\\"
  /// here is a VB literal holding one backslash.
  /// </summary>
  private static string StringLiteralsSource()
  {
    return "Dim sampleString As String" + "\r" + "\r" + "'assign \"\" to sampleString:" + "\r" + "sampleString = \"\"\"\"\"\"" + "\r" + "\r" + "'assign \"f\" to sampleString:" + "\r" + "sampleString = \"\"\"f\"\"\"" + "\r" + "\r" + "'assign b \"a\" to sampleString:" + "\r" + "sampleString = \"b \"\"a\"\"\"" + "\r" + "\r" + "'assign \"a\" b to sampleString:" + "\r" + "sampleString = \"\"\"a\"\" b\"" + "\r" + "\r" + "'try literals within method calls:" + "\r" + "foo(\"\"\"a\"\" \"\"\"\" \" & \"\"\"\")" + "\r" + "foo(\"\"\"a\"\"\" & \"\"\"\")" + "\r" + "\r" + "'literals:" + "\r" + "sampleString = \"\\\"" + "\r" + "sampleString = \"\\\\\"" + "\r" + "sampleString = \"one\\two\\three\"";
  }

  /// <summary>
  /// Python escapes quotes with a backslash instead of doubling them, and a literal backslash must
  /// itself be doubled. VB "one\two\three" becomes Python "one\\two\\three", and a VB literal of
  /// two backslashes becomes four. VB's &amp; becomes +, ' comments become #, and the uninitialised
  /// String declaration becomes an assignment of None.
  /// </summary>
  private static string StringLiteralsTarget()
  {
    return "sampleString = None" + "\r" + "\r" + "#assign \"\" to sampleString:" + "\r" + "sampleString = \"\\\"\\\"\"" + "\r" + "\r" + "#assign \"f\" to sampleString:" + "\r" + "sampleString = \"\\\"f\\\"\"" + "\r" + "\r" + "#assign b \"a\" to sampleString:" + "\r" + "sampleString = \"b \\\"a\\\"\"" + "\r" + "\r" + "#assign \"a\" b to sampleString:" + "\r" + "sampleString = \"\\\"a\\\" b\"" + "\r" + "\r" + "#try literals within method calls:" + "\r" + "foo(\"\\\"a\\\" \\\"\\\" \" + \"\\\"\")" + "\r" + "foo(\"\\\"a\\\"\" + \"\\\"\")" + "\r" + "\r" + "#literals:" + "\r" + "sampleString = \"\\\\\"" + "\r" + "sampleString = \"\\\\\\\\\"" + "\r" + "sampleString = \"one\\\\two\\\\three\"";
  }

  /// <summary>
  /// Covers the VB conversion functions, including spaced nesting as in CInt ( CDbl ( z - 1 ) ),
  /// and TypeOf with a parenthesised operand.
  /// </summary>
  private static string TypeComparisonAndCastingSource()
  {
    return "x = CBool(y)" + "\r" + "x = CInt ( CDbl ( z - 1 ) )" + "\r" + "x = CDec(34.3)" + "\r" + "x = CShort(34) + CShort(43)" + "\r" + "x = CLng(344)" + "\r" + "x = CSng(34.44)" + "\r" + "x = CChar(y)" + "\r" + "x = CStr(y) & CStr(z)" + "\r" + "x = CSByte(y)" + "\r" + "x = CObj(y)" + "\r" + "\r" + "'TypeOf:" + "\r" + "If TypeOf a Is b OrElse TypeOf (c(1)) Is d Then" + "\r" + "	g = h.GetType()" + "\r" + "End If";
  }

  /// <summary>
  /// Only some casts survive. CBool, CInt and CDbl become bool, int and float, CStr becomes str,
  /// and CSByte becomes int. CDec, CShort, CLng, CSng, CChar and CObj are dropped, leaving the bare
  /// operand. TypeOf x Is T becomes isinstance(x, T) with the operand's parentheses kept, and
  /// OrElse becomes or. GetType() becomes type(h), and End If disappears because the block closes
  /// by dedent.
  /// </summary>
  private static string TypeComparisonAndCastingTarget()
  {
    return "x = bool(y)" + "\r" + "x = int(float(z - 1))" + "\r" + "x = 34.3" + "\r" + "x = 34 + 43" + "\r" + "x = 344" + "\r" + "x = 34.44" + "\r" + "x = y" + "\r" + "x = str(y) + str(z)" + "\r" + "x = int(y)" + "\r" + "x = y" + "\r" + "\r" + "#TypeOf:" + "\r" + "if isinstance(a, b) or isinstance((c(1)), d):" + "\r" + "    g = type(h)";
  }

  /// <summary>
  /// Calls xx with named and positional arguments in many orders. The := form names a parameter,
  /// and c is optional with default 0.
  /// </summary>
  private static string NamedArgumentsSource()
  {
    return "Private Sub xx(a As Integer, b As Integer, Optional c As Long = 0)" + "\r" + "End Sub" + "\r" + "" + "\r" + "Private Sub yy()" + "\r" + "	xx (1, 2)" + "\r" + "	xx (1, b := 2)" + "\r" + "	xx (a := 1, b := 2)" + "\r" + "	xx (b := 2, a := 1)" + "\r" + "" + "\r" + "	xx (1, 2, 3)" + "\r" + "	xx (1, 2, c := 3)" + "\r" + "	xx (1, b := 2, c := 3)" + "\r" + "	xx (a := 1, b := 2, c := 3)" + "\r" + "	xx (a := 1, c := 3, b := 2)" + "\r" + "	xx (b := 2, a := 1, c := 3)" + "\r" + "	xx (b := 2, c := 3, a := 1)" + "\r" + "	xx (c := 3, a := 1, b := 2)" + "\r" + "	xx (c := 3, b := 2, a := 1)" + "\r" + "End Sub";
  }

  /// <summary>
  /// Every call becomes positional in declared parameter order. When a call uses any named argument
  /// and omits c, its default 0 is written out. So xx (1, b := 2) and xx (b := 2, a := 1) both
  /// become self._xx(1, 2, 0), while the fully positional xx (1, 2) stays self._xx(1, 2). Private
  /// subs gain a leading underscore, and the empty body becomes pass.
  /// </summary>
  private static string NamedArgumentsTarget()
  {
    return "def _xx(self, a, b, c = 0):" + "\r" + "    pass" + "\r" + "" + "\r" + "def _yy(self):" + "\r" + "    self._xx(1, 2)" + "\r" + "    self._xx(1, 2, 0)" + "\r" + "    self._xx(1, 2, 0)" + "\r" + "    self._xx(1, 2, 0)" + "\r" + "" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)" + "\r" + "    self._xx(1, 2, 3)";
  }

  /// <summary>
  /// Five classes: an explicit Get/Set property, auto-implemented properties with and without
  /// initialisers, a property taking a parameter, and a Default ReadOnly Item indexer used both as
  /// y(3) and as y.item(3).
  /// </summary>
  private static string PropertiesSource()
  {
    return "Public Class StandardProperties" + "\r" + "	Property Prop() As Integer" + "\r" + "		Get" + "\r" + "			Return 2" + "\r" + "		End Get" + "\r" + "		Set (ByVal var As Integer)" + "\r" + "			z = var" + "\r" + "		End Set" + "\r" + "	End Property" + "\r" + "End Class" + "\r" + "" + "\r" + "Public Class AutoImplementedProperties" + "\r" + "	Public Property Foo1 As Integer" + "\r" + "	Public Property Foo2 As Integer = 1" + "\r" + "	Public ReadOnly Property Foo3 As Integer = 1" + "\r" + "End Class" + "\r" + "" + "\r" + "Public Class ParameterizedProperties" + "\r" + "	Public Property ParameterizedProperty(ByVal i As Integer) As Integer" + "\r" + "		Get" + "\r" + "			Return y" + "\r" + "		End Get" + "\r" + "		Set" + "\r" + "			y = value" + "\r" + "		End Set" + "\r" + "	End Property" + "\r" + "" + "\r" + "	Public Sub CallParameterizedProperty()" + "\r" + "		x = ParameterizedProperty(1)" + "\r" + "		ParameterizedProperty(1) = x" + "\r" + "	End Sub" + "\r" + "End Class" + "\r" + "" + "\r" + "Public Class ClassWithIndexer" + "\r" + "	Private x() As Integer" + "\r" + "	Public Default ReadOnly Property Item(ByVal index As Integer) As Integer" + "\r" + "		Get" + "\r" + "			Return x(index)" + "\r" + "		End Get" + "\r" + "	End Property" + "\r" + "End Class" + "\r" + "" + "\r" + "Public Class UsingIndexerClass" + "\r" + "	Public Sub UsingItem()" + "\r" + "		Dim y As New ClassWithIndexer" + "\r" + "		Dim z As Integer = y(3)" + "\r" + "		Dim w As Integer = y.item(3)" + "\r" + "	End sub" + "\r" + "End Class";
  }

  /// <summary>
  /// Properties become get_/set_ method pairs with snake_case names. ParameterizedProperty becomes
  /// get_parameterized_property, and its setter takes the index before value, so
  /// ParameterizedProperty(1) = x becomes set_parameterized_property(1, x). Auto-implemented
  /// properties become instance fields set in __init__, using 0 when no initialiser is given. The
  /// Default indexer becomes a method named get, and both y(3) and y.item(3) map to y.get(3).
  /// </summary>
  private static string PropertiesTarget()
  {
    return "class StandardProperties:" + "\r" + "    def get_prop(self):" + "\r" + "        return 2" + "\r" + "    def set_prop(self, var):" + "\r" + "        z = var" + "\r" + "" + "\r" + "class AutoImplementedProperties:" + "\r" + "" + "\r" + "    def __init__(self):" + "\r" + "        #instance fields found by VB to Python Converter:" + "\r" + "        self.Foo1 = 0" + "\r" + "        self.Foo2 = 1" + "\r" + "        self.Foo3 = 1" + "\r" + "" + "\r" + "" + "\r" + "class ParameterizedProperties:" + "\r" + "    def get_parameterized_property(self, i):" + "\r" + "        return y" + "\r" + "    def set_parameterized_property(self, i, value):" + "\r" + "        y = value" + "\r" + "" + "\r" + "    def CallParameterizedProperty(self):" + "\r" + "        x = self.get_parameterized_property(1)" + "\r" + "        self.set_parameterized_property(1, x)" + "\r" + "" + "\r" + "class ClassWithIndexer:" + "\r" + "" + "\r" + "    def __init__(self):" + "\r" + "        #instance fields found by VB to Python Converter:" + "\r" + "        self._x = None" + "\r" + "" + "\r" + "    def get(self, index):" + "\r" + "        return self._x[index]" + "\r" + "" + "\r" + "class UsingIndexerClass:" + "\r" + "    def UsingItem(self):" + "\r" + "        y = ClassWithIndexer()" + "\r" + "        z = y.get(3)" + "\r" + "        w = y.get(3)";
  }

  /// <summary>
  /// Irregular VB input: mixed-case keywords, runs of spaces, two declarations joined by a colon,
  /// type-suffix characters, a REM comment, and a line continuation splitting If from Then.
  /// </summary>
  private static string GarbageInputSource()
  {
    return "function   x%  (  y)" + "\r" + "  diM  a,b  as  oBjEcT : dim   c  as   boolean" + "\r" + "  'ancient VB1-era type specifiers:" + "\r" + "  Dim d%" + "\r" + "  Dim e$" + "\r" + "" + "\r" + "  REM ancient VB comment format" + "\r" + "  iF  c _" + "\r" + "         THEN" + "\r" + "    exit function" + "\r" + "  END  if" + "\r" + "" + "\r" + "end    FUNCTION";
  }

  /// <summary>
  /// Keyword case and spacing are normalised, and the colon-separated declarations split onto
  /// separate lines. Object names and the $-suffixed name become None, Boolean becomes False, and
  /// the %-suffixed name becomes 0. REM turns into a # comment, and the continued If ... Then joins
  /// into one if line. Exit function becomes return 0, and a final return 0 is appended after the
  /// if block under a note at column 0.
  /// </summary>
  private static string GarbageInputTarget()
  {
    return "def x(self, y):" + "\r" + "    a = None" + "\r" + "    b = None" + "\r" + "    c = False" + "\r" + "    #ancient VB1-era type specifiers:" + "\r" + "    d = 0" + "\r" + "    e = None" + "\r" + "" + "\r" + "    #ancient VB comment format" + "\r" + "    if c:" + "\r" + "        return 0" + "\r" + "" + "\r" + "#VB TO PYTHON CONVERTER NOTE: Inserted the following 'return' since all code paths must return a value in Python:" + "\r" + "    return 0";
  }

  /// <summary>
  /// Shows an abstract base (MustInherit with MustOverride members) and a sealed subclass using the
  /// colon form of Inherits. A third subclass puts Inherits on its own line and overrides with
  /// NotOverridable.
  /// </summary>
  private static string InheritanceKeywordsSource()
  {
    return "Public MustInherit Class A" + "\r" + "  Protected MustOverride Sub method()" + "\r" + "  Public MustOverride ReadOnly Property Prop() As Integer" + "\r" + "End Class" + "\r" + "" + "\r" + "Public NotInheritable Class B : Inherits A" + "\r" + "  Protected Overrides Sub method()" + "\r" + "  End Sub" + "\r" + "  Public Overrides ReadOnly Property Prop() As Integer" + "\r" + "    Get" + "\r" + "      Return 1" + "\r" + "    End Get " + "\r" + "  End Property" + "\r" + "End Class" + "\r" + "" + "\r" + "Public Class C" + "\r" + "  Inherits A" + "\r" + "" + "\r" + "  Protected Overrides NotOverridable Sub method()" + "\r" + "  End Sub" + "\r" + "  Public Overrides ReadOnly Property Prop() As Integer" + "\r" + "    Get" + "\r" + "      Return 2" + "\r" + "    End Get " + "\r" + "  End Property" + "\r" + "End Class";
  }

  /// <summary>
  /// All inheritance modifiers disappear. Both subclasses become class X(A) whichever form of
  /// Inherits they used, and abstract members get a pass body. The ReadOnly Prop becomes get_prop.
  /// The Protected method keeps its bare name, unlike Private members elsewhere, which gain an
  /// underscore.
  /// </summary>
  private static string InheritanceKeywordsTarget()
  {
    return "class A:" + "\r" + "    def method(self):" + "\r" + "        pass" + "\r" + "    def get_prop(self):" + "\r" + "        pass" + "\r" + "" + "\r" + "class B(A):" + "\r" + "    def method(self):" + "\r" + "        pass" + "\r" + "    def get_prop(self):" + "\r" + "        return 1" + "\r" + "" + "\r" + "class C(A):" + "\r" + "    def method(self):" + "\r" + "        pass" + "\r" + "    def get_prop(self):" + "\r" + "        return 2";
  }

  /// <summary>
  /// VB array sizes are given as upper indices, not lengths, and parentheses both declare and index
  /// arrays. The target has to translate both into bracket form.
  /// </summary>
  private static string ArraysSource()
  {
    return "Private Sub ArraySample(ByVal p1() As Integer, _" + "\r" + "			ByVal p2(,) As Integer, _" + "\r" + "			ByVal p3()() As Integer)" + "\r" + "" + "\r" + "	Dim i1 As Integer = 0" + "\r" + "	Dim z1() As Integer" + "\r" + "	Dim z2(,) As Integer" + "\r" + "	Dim z3()() As Integer" + "\r" + "	Dim z4() As Integer = {1, 2, 3}" + "\r" + "	Dim z5 As Integer()" + "\r" + "	Dim z6 As Integer(,)" + "\r" + "	Dim z7 As Integer()()" + "\r" + "	Dim z8(1) As Integer" + "\r" + "	Dim z9(1, 2) As Integer" + "\r" + "	Dim z10(1)() As Integer" + "\r" + "" + "\r" + "	z1(1) = 1" + "\r" + "	z2(1, 2) = i1" + "\r" + "	z3(1)(2) = i1" + "\r" + "	i1 = z1(1)" + "\r" + "	i1 = z2(1, 2)" + "\r" + "	i1 = z3(1)(2)" + "\r" + "	Dim s1() As String" + "\r" + "	Dim s2()() As String" + "\r" + "	s1 = New String() {\"a\", \"b\"}" + "\r" + "	s2 = New String(1)() {}" + "\r" + "" + "\r" + "	p1(1) = i1" + "\r" + "	p2(1, 2) = i1" + "\r" + "	p3(1)(2) = i1" + "\r" + "	i1 = p1(1)" + "\r" + "	i1 = p2(1, 2)" + "\r" + "	i1 = p3(1)(2)" + "\r" + "" + "\r" + "End Sub" + "\r" + "" + "\r" + "Private Sub ArrayReDim()" + "\r" + "	Dim x() As Integer" + "\r" + "	ReDim x(3)" + "\r" + "	ReDim Preserve x(3)" + "\r" + "	ReDim x(UBound(x) + 1)" + "\r" + "	Erase x" + "\r" + "End Sub";
  }

  /// <summary>
  /// Each VB upper bound n becomes range(n + 1): z8(1) gives two elements, and z9(1, 2) gives a 2
  /// by 3 nested list. Rectangular z2(1, 2) and jagged z3(1)(2) both become [1][2], and arrays
  /// declared without a size become None. ReDim x(3) makes four zeros. In ReDim x(UBound(x) + 1),
  /// UBound is len(x) - 1, so the new size is len(x) + 1. ReDim Preserve stays unconverted under a
  /// note, and Erase becomes None.
  /// </summary>
  private static string ArraysTarget()
  {
    return "def _ArraySample(self, p1, p2, p3):" + "\r" + "" + "\r" + "    i1 = 0" + "\r" + "    z1 = None" + "\r" + "    z2 = None" + "\r" + "    z3 = None" + "\r" + "    z4 = [1, 2, 3]" + "\r" + "    z5 = None" + "\r" + "    z6 = None" + "\r" + "    z7 = None" + "\r" + "    z8 = [0 for _ in range(2)]" + "\r" + "    z9 = [[0 for _ in range(3)] for _ in range(2)]" + "\r" + "    z10 = [[] for _ in range(2)]" + "\r" + "" + "\r" + "    z1[1] = 1" + "\r" + "    z2[1][2] = i1" + "\r" + "    z3[1][2] = i1" + "\r" + "    i1 = z1[1]" + "\r" + "    i1 = z2[1][2]" + "\r" + "    i1 = z3[1][2]" + "\r" + "    s1 = None" + "\r" + "    s2 = None" + "\r" + "    s1 = [\"a\", \"b\"]" + "\r" + "    s2 = [[] for _ in range(2)]" + "\r" + "" + "\r" + "    p1[1] = i1" + "\r" + "    p2[1][2] = i1" + "\r" + "    p3[1][2] = i1" + "\r" + "    i1 = p1[1]" + "\r" + "    i1 = p2[1][2]" + "\r" + "    i1 = p3[1][2]" + "\r" + "" + "\r" + "" + "\r" + "def _ArrayReDim(self):" + "\r" + "    x = None" + "\r" + "    x = [0 for _ in range(4)]" + "\r" + "#VB TO PYTHON CONVERTER TASK: 'Redim Preserve' is not converted by VB to Python Converter:" + "\r" + "    ReDim Preserve x" + "\r" + "    x = [0 for _ in range(len(x) + 1)]" + "\r" + "    x = None";
  }

  /// <summary>
  /// Exercises List(Of T) and Dictionary(Of K, V) members: Add, Insert, default-indexer reads and
  /// writes, Count, a Count = 0 test, and Remove.
  /// </summary>
  private static string CollectionsSource()
  {
    return "Sub Collections()" + "\r" + "	Dim myList As New List(Of Integer)()" + "\r" + "	myList.Add(1)" + "\r" + "	myList.Insert(1, 2)" + "\r" + "	Dim i As Integer = 1" + "\r" + "	myList(0) = i" + "\r" + "	i = myList(0)" + "\r" + "" + "\r" + "	Dim myDictionary As New Dictionary(Of String, Integer)()" + "\r" + "	Dim s As String = \"test\";" + "\r" + "	myDictionary.Add(s, 1)" + "\r" + "	myDictionary(s) = 2" + "\r" + "	Dim j As Integer = myDictionary(s)" + "\r" + "	j = myDictionary.Count" + "\r" + "	Dim b As Boolean = myDictionary.Count = 0" + "\r" + "	myDictionary.Remove(s)" + "\r" + "End Sub";
  }

  /// <summary>
  /// New List and Dictionary become [] and {}. List.Add becomes append, while Dictionary.Add
  /// becomes an index assignment identical to the later myDictionary(s) = 2 line. Count becomes
  /// len(...), and Count = 0 becomes not myDictionary because an empty dict is falsy. Remove
  /// becomes pop.
  /// </summary>
  private static string CollectionsTarget()
  {
    return "def Collections(self):" + "\r" + "    myList = []" + "\r" + "    myList.append(1)" + "\r" + "    myList.insert(1, 2)" + "\r" + "    i = 1" + "\r" + "    myList[0] = i" + "\r" + "    i = myList[0]" + "\r" + "" + "\r" + "    myDictionary = {}" + "\r" + "    s = \"test\";" + "\r" + "    myDictionary[s] = 1" + "\r" + "    myDictionary[s] = 2" + "\r" + "    j = myDictionary[s]" + "\r" + "    j = len(myDictionary)" + "\r" + "    b = not myDictionary" + "\r" + "    myDictionary.pop(s)";
  }

  /// <summary>
  /// Covers While...End While and four Do forms, with the condition tested before the body (Do
  /// While, Do Until) or after it (Loop While, Loop Until).
  /// </summary>
  private static string WhileLoopsSource()
  {
    return "Private Sub LoopSample()" + "\r" + "  Dim o1 As Object" + "\r" + "  While Not (o1 Is Nothing)" + "\r" + "    Continue While" + "\r" + "    '..." + "\r" + "    Exit While" + "\r" + "  End While" + "\r" + "" + "\r" + "  Dim x, y As Integer" + "\r" + "  Do While x < y" + "\r" + "    '..." + "\r" + "    Exit Do" + "\r" + "  Loop" + "\r" + "" + "\r" + "  Do" + "\r" + "    '..." + "\r" + "  Loop While x < y" + "\r" + "" + "\r" + "  Do" + "\r" + "    '..." + "\r" + "    Exit Do" + "\r" + "  Loop Until x > y" + "\r" + "" + "\r" + "  Do Until x = y" + "\r" + "    '..." + "\r" + "  Loop" + "\r" + "End Sub";
  }

  /// <summary>
  /// Pre-tested loops map straight to while: Not (o1 Is Nothing) becomes is not None, and Until c
  /// becomes while not(c). Post-tested loops use a loop_condition flag set to True first, so the
  /// body runs at least once; the flag is recomputed at the end of the body, and Loop Until x &gt;
  /// y stores not(x &gt; y). Exit becomes break, Continue becomes continue, and Dim x, y As Integer
  /// yields two separate = 0 lines.
  /// </summary>
  private static string WhileLoopsTarget()
  {
    return "def _LoopSample(self):" + "\r" + "    o1 = None" + "\r" + "    while o1 is not None:" + "\r" + "        continue" + "\r" + "        #..." + "\r" + "        break" + "\r" + "" + "\r" + "    x = 0" + "\r" + "    y = 0" + "\r" + "    while x < y:" + "\r" + "        #..." + "\r" + "        break" + "\r" + "" + "\r" + "    loop_condition = True" + "\r" + "    while loop_condition:" + "\r" + "        #..." + "\r" + "        loop_condition = x < y" + "\r" + "" + "\r" + "    loop_condition = True" + "\r" + "    while loop_condition:" + "\r" + "        #..." + "\r" + "        break" + "\r" + "        loop_condition = not(x > y)" + "\r" + "" + "\r" + "    while not(x == y):" + "\r" + "        #..." + "\r" + "        pass";
  }

  /// <summary>
  /// Covers counted For loops, one with a negative Step, with loop variables declared inline or
  /// beforehand, plus nested and typed For Each loops.
  /// </summary>
  private static string ForLoopsSource()
  {
    return "Friend Sub LoopSample()" + "\r" + "  Dim i As Integer" + "\r" + "  For i = 1 To 9" + "\r" + "  Next i" + "\r" + "" + "\r" + "  For j As Short = 1 To 9" + "\r" + "  Next j" + "\r" + "" + "\r" + "  Dim a, b As Integer" + "\r" + "  For i = (a + b) To 0 Step -1" + "\r" + "    '..." + "\r" + "    Exit For" + "\r" + "  Next" + "\r" + "" + "\r" + "  Dim x As Object" + "\r" + "  Dim z As Object" + "\r" + "  Dim y, w As ArrayList" + "\r" + "  For Each x In y" + "\r" + "    For Each z In w" + "\r" + "      '..." + "\r" + "    Next z" + "\r" + "  Next x" + "\r" + "  " + "\r" + "  For Each aa As String In bb" + "\r" + "    '..." + "\r" + "    Continue For" + "\r" + "  Next aa" + "\r" + "" + "\r" + "End Sub";
  }

  /// <summary>
  /// VB's To bound is inclusive and range's stop is exclusive, so For i = 1 To 9 becomes range(1,
  /// 10). With Step -1 the stop moves one lower: To 0 becomes range((a + b), -1, -1), which still
  /// visits 0. Inline types such as j As Short are dropped, Next with or without a variable just
  /// closes the block, and empty bodies get pass.
  /// </summary>
  private static string ForLoopsTarget()
  {
    return "def LoopSample(self):" + "\r" + "    i = 0" + "\r" + "    for i in range(1, 10):" + "\r" + "        pass" + "\r" + "" + "\r" + "    for j in range(1, 10):" + "\r" + "        pass" + "\r" + "" + "\r" + "    a = 0" + "\r" + "    b = 0" + "\r" + "    for i in range((a + b), -1, -1):" + "\r" + "        #..." + "\r" + "        break" + "\r" + "" + "\r" + "    x = None" + "\r" + "    z = None" + "\r" + "    y = None" + "\r" + "    w = None" + "\r" + "    for x in y:" + "\r" + "        for z in w:" + "\r" + "            #..." + "\r" + "            pass" + "\r" + "" + "\r" + "    for aa in bb:" + "\r" + "        #..." + "\r" + "        continue";
  }

  /// <summary>
  /// Mixes a plain Catch, a Catch with a When filter, a Finally block, and an Exit Try statement
  /// inside the Try body.
  /// </summary>
  private static string TryCatchFinallySource()
  {
    return "Private Sub aa()" + "\r" + "	Try" + "\r" + "		'..." + "\r" + "		Exit Try" + "\r" + "	Catch ex1 As someexception" + "\r" + "		'..." + "\r" + "	Catch ex2 As Exception When TypeOf ex2 Is FooException OrElse TypeOf ex2 Is BarException" + "\r" + "		'..." + "\r" + "	Finally" + "\r" + "		'..." + "\r" + "	End Try" + "\r" + "End Sub";
  }

  /// <summary>
  /// Catch ex1 As someexception maps to except someexception as ex1, and every handler whose body
  /// is only a comment gains pass after it.
  /// </summary>
  private static string TryCatchFinallyTarget()
  {
    // Both constructs are expected to be left unconverted, each with a converter note and an
    // "#ORIGINAL LINE:" comment. Notes start at column 0 even inside the indented block. The
    // filtered Catch keeps its exception type and name, without the filter.
    return "def _aa(self):" + "\r" + "    try:" + "\r" + "        #..." + "\r" + "#VB TO PYTHON CONVERTER TASK: 'Exit Try' statements have no equivalent in Python:" + "\r" + "#ORIGINAL LINE: Exit Try" + "\r" + "        Exit Try" + "\r" + "    except someexception as ex1:" + "\r" + "        #..." + "\r" + "        pass" + "\r" + "#VB TO PYTHON CONVERTER TASK: Catch filters are not available in Python:" + "\r" + "#ORIGINAL LINE: Catch ex2 As Exception When TypeOf ex2 Is FooException OrElse TypeOf ex2 Is BarException" + "\r" + "    except Exception as ex2:" + "\r" + "        #..." + "\r" + "        pass" + "\r" + "    finally:" + "\r" + "        #..." + "\r" + "        pass";
  }

  /// <summary>
  /// VB functions and Get blocks can return by assigning to their own name; the value is returned
  /// at End or Exit. These cases mix that style with Return and include two functions both named
  /// Typical.
  /// </summary>
  private static string LegacyFunctionReturnStyleSource()
  {
    return "'Common VB6-style case (assigning to method name at end of method code):" + "\r" + "Function Typical() As Short" + "\r" + "	Typical = 2" + "\r" + "End Function" + "\r" + "" + "\r" + "'Another common VB6-style case (assigning to method name before end of method code):" + "\r" + "Function Typical() As Short" + "\r" + "	Typical = 2" + "\r" + "	OtherCode()" + "\r" + "End Function" + "\r" + "" + "\r" + "ReadOnly Property PropertyReturningString() As String" + "\r" + "	Get" + "\r" + "		Dim expression As String" + "\r" + "" + "\r" + "		'Case A - using method name as a temp variable:" + "\r" + "		PropertyReturningString = expression" + "\r" + "" + "\r" + "		'Case B - using method name as a temp variable but exiting immediately:" + "\r" + "		PropertyReturningString = expression" + "\r" + "		Exit Property" + "\r" + "" + "\r" + "		'Case C - good programming practice:" + "\r" + "		Return expression" + "\r" + "" + "\r" + "		'Case D - using method name as a temp variable but ending immediately:" + "\r" + "		PropertyReturningString = expression" + "\r" + "" + "\r" + "	End Get" + "\r" + "End Property" + "\r" + "" + "\r" + "Function FunctionReturningString() As String" + "\r" + "" + "\r" + "	Dim expression As String" + "\r" + "" + "\r" + "	'bad practice - returning without specifying the return value:" + "\r" + "	Exit Function" + "\r" + "" + "\r" + "	'Case A - good programming practice:" + "\r" + "	Return expression" + "\r" + "" + "\r" + "	'Case B - using method name as a temp variable:" + "\r" + "	FunctionReturningString = expression" + "\r" + "" + "\r" + "	'Case C - using method name as a temp variable but exiting immediately:" + "\r" + "	FunctionReturningString=expression" + "\r" + "	Exit Function" + "\r" + "" + "\r" + "End Function";
  }

  /// <summary>
  /// When the name assignment is the last statement, or is followed directly by Exit, it becomes
  /// return expression, as in the first Typical. Otherwise a temp variable, named temp plus the
  /// method name, is declared first. It starts at 0 for Short and None for String, takes the
  /// assignments, and is returned at the end or at a bare Exit Function. Both Typical definitions
  /// get a note because Python keeps only the last definition of a name.
  /// </summary>
  private static string LegacyFunctionReturnStyleTarget()
  {
    return "#Common VB6-style case (assigning to method name at end of method code):" + "\r" + "#VB TO PYTHON CONVERTER TASK: Python does not allow method overloads:" + "\r" + "def Typical(self):" + "\r" + "    return 2" + "\r" + "" + "\r" + "#Another common VB6-style case (assigning to method name before end of method code):" + "\r" + "#VB TO PYTHON CONVERTER TASK: Python does not allow method overloads:" + "\r" + "def Typical(self):" + "\r" + "    tempTypical = 0" + "\r" + "    tempTypical = 2" + "\r" + "    OtherCode()" + "\r" + "    return tempTypical" + "\r" + "" + "\r" + "def get_property_returning_string(self):" + "\r" + "    tempPropertyReturningString = None" + "\r" + "    expression = None" + "\r" + "" + "\r" + "    #Case A - using method name as a temp variable:" + "\r" + "    tempPropertyReturningString = expression" + "\r" + "" + "\r" + "    #Case B - using method name as a temp variable but exiting immediately:" + "\r" + "    return expression" + "\r" + "" + "\r" + "    #Case C - good programming practice:" + "\r" + "    return expression" + "\r" + "" + "\r" + "    #Case D - using method name as a temp variable but ending immediately:" + "\r" + "    return expression" + "\r" + "" + "\r" + "" + "\r" + "def FunctionReturningString(self):" + "\r" + "    tempFunctionReturningString = None" + "\r" + "" + "\r" + "    expression = None" + "\r" + "" + "\r" + "    #bad practice - returning without specifying the return value:" + "\r" + "    return tempFunctionReturningString" + "\r" + "" + "\r" + "    #Case A - good programming practice:" + "\r" + "    return expression" + "\r" + "" + "\r" + "    #Case B - using method name as a temp variable:" + "\r" + "    tempFunctionReturningString = expression" + "\r" + "" + "\r" + "    #Case C - using method name as a temp variable but exiting immediately:" + "\r" + "    return expression";
  }

  /// <summary>
  /// Each trailing _ joins a line with the next one, including one that splits End from If.
  /// </summary>
  private static string LineContinuationsSource()
  {
    return "Private x _" + "\r" + "	As Integer" + "\r" + "" + "\r" + "Friend Sub w()" + "\r" + "" + "\r" + "	Dim t, c _" + "\r" + "		As Boolean" + "\r" + "" + "\r" + "	If t AndAlso _" + "\r" + "		c _" + "\r" + "		Then" + "\r" + "		foo(\"t and c\")" + "\r" + "	End _" + "\r" + "		If" + "\r" + "" + "\r" + "End Sub";
  }

  /// <summary>
  /// Continued lines are joined before conversion, so the three-line If t AndAlso c Then becomes
  /// one if t and c: line, and the split End If vanishes with the block. The class-level Private x
  /// becomes self._x = 0 in a generated __init__. Friend Sub w keeps its name without an
  /// underscore.
  /// </summary>
  private static string LineContinuationsTarget()
  {
    return "def __init__(self):" + "\r" + "    #instance fields found by VB to Python Converter:" + "\r" + "    self._x = 0" + "\r" + "" + "\r" + "" + "\r" + "def w(self):" + "\r" + "" + "\r" + "    t = False" + "\r" + "    c = False" + "\r" + "" + "\r" + "    if t and c:" + "\r" + "        foo(\"t and c\")";
  }

  /// <summary>
  /// Uses the VB string helpers, whose character positions are 1-based, including calls nested
  /// inside each other.
  /// </summary>
  private static string StringFunctionsSource()
  {
    return "Friend Sub StringFunctions()" + "\r" + "	Dim x As Integer" + "\r" + "	Dim y, z1, z2, z3, z4 As String" + "\r" + "	y = LCase(y)" + "\r" + "	y = Left(y, 2)" + "\r" + "	y = Mid(y, 3, 2)" + "\r" + "	y = Mid(y, 3)" + "\r" + "	y = Replace(y, z1, z2)" + "\r" + "	y = Replace(y, Replace(z1, z2, z3), z4)" + "\r" + "	y = Right(y, 2)" + "\r" + "	y = Left(Right(LCase(y), 3), 2)" + "\r" + "	y = UCase(y)" + "\r" + "	x = InStr(y, z1)" + "\r" + "End Sub";
  }

  /// <summary>
  /// 1-based VB positions become 0-based slices. Left(y, 2) is y[0:2]; Mid(y, 3, 2) starts at index
  /// 2 and takes two characters, giving y[2:4]; Mid(y, 3) is y[2:]; Right(y, 2) slices from len(y)
  /// - 2. InStr returns a 1-based position or 0, and find returns an index or -1, so find(...) + 1
  /// gives 0 when absent and 3 for a match at index 2. LCase maps to casefold and UCase to upper.
  /// </summary>
  private static string StringFunctionsTarget()
  {
    return "def StringFunctions(self):" + "\r" + "    x = 0" + "\r" + "    y = None" + "\r" + "    z1 = None" + "\r" + "    z2 = None" + "\r" + "    z3 = None" + "\r" + "    z4 = None" + "\r" + "    y = y.casefold()" + "\r" + "    y = y[0:2]" + "\r" + "    y = y[2:4]" + "\r" + "    y = y[2:]" + "\r" + "    y = y.replace(z1, z2)" + "\r" + "    y = y.replace(z1.replace(z2, z3), z4)" + "\r" + "    y = y[len(y) - 2:]" + "\r" + "    y = y.casefold()[len(y.casefold()) - 3:][0:2]" + "\r" + "    y = y.upper()" + "\r" + "    x = y.find(z1) + 1";
  }

  /// <summary>
  /// Three Select Case blocks. The first uses single values, a comma list and Is; the second uses
  /// To ranges and mixed lists; the third nests a Select inside a Case.
  /// </summary>
  private static string SelectCaseSource()
  {
    return "Select Case z" + "\r" + "Case 1" + "\r" + "	CaseOneLogic()" + "\r" + "Case 2" + "\r" + "	CaseTwoLogic()" + "\r" + "Case 3, 4" + "\r" + "	CaseThreeAndFourLogic()" + "\r" + "Case Is = 5" + "\r" + "	CaseFiveLogic()" + "\r" + "Case Else" + "\r" + "	DefaultLogic()" + "\r" + "End Select" + "\r" + "" + "\r" + "Select Case x" + "\r" + "Case 1 To 2" + "\r" + "	'..." + "\r" + "Case Is > 3,Is < 5, Is = 6, Is <> 7" + "\r" + "	'..." + "\r" + "Case 8, 9, 10" + "\r" + "	'..." + "\r" + "Case 11" + "\r" + "	'..." + "\r" + "Case 12, 13 To 14, Is >= 15, 16" + "\r" + "	'..." + "\r" + "Case Else" + "\r" + "	'..." + "\r" + "End Select" + "\r" + "" + "\r" + "Select Case x" + "\r" + "Case 1" + "\r" + "	caseonelogic()" + "\r" + "Case 2" + "\r" + "	Select Case y" + "\r" + "	Case y1" + "\r" + "		y1logic()" + "\r" + "	Case y2" + "\r" + "		y2logic()" + "\r" + "	Case Else" + "\r" + "		defaultlogic()" + "\r" + "	End Select" + "\r" + "Case 3" + "\r" + "	casethreelogic()" + "\r" + "End Select";
  }

  /// <summary>
  /// Each Case becomes an if/elif test on the selector, and Case Else becomes else. A comma list
  /// becomes parenthesised terms joined by or, To becomes a &gt;= and &lt;= pair, and Is op becomes
  /// the matching comparison, with &lt;&gt; written as !=. A single-term case stays
  /// unparenthesised, so Case Is = 5 is z == 5. The nested Select becomes an if chain under its
  /// elif, and cases that hold only a comment get pass.
  /// </summary>
  private static string SelectCaseTarget()
  {
    return "if z == 1:" + "\r" + "    CaseOneLogic()" + "\r" + "elif z == 2:" + "\r" + "    CaseTwoLogic()" + "\r" + "elif (z == 3) or (z == 4):" + "\r" + "    CaseThreeAndFourLogic()" + "\r" + "elif z == 5:" + "\r" + "    CaseFiveLogic()" + "\r" + "else:" + "\r" + "    DefaultLogic()" + "\r" + "" + "\r" + "if x >= 1 and x <= 2:" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "elif (x > 3) or (x < 5) or (x == 6) or (x != 7):" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "elif (x == 8) or (x == 9) or (x == 10):" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "elif x == 11:" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "elif (x == 12) or (x >= 13 and x <= 14) or (x >= 15) or (x == 16):" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "else:" + "\r" + "    #..." + "\r" + "    pass" + "\r" + "" + "\r" + "if x == 1:" + "\r" + "    caseonelogic()" + "\r" + "elif x == 2:" + "\r" + "    if y == y1:" + "\r" + "        y1logic()" + "\r" + "    elif y == y2:" + "\r" + "        y2logic()" + "\r" + "    else:" + "\r" + "        defaultlogic()" + "\r" + "elif x == 3:" + "\r" + "    casethreelogic()";
  }

  /// <summary>
  /// Declares a Sub delegate type and a field of that type, assigns the field from AddressOf and
  /// from a Sub lambda, then invokes the delegate by calling the field.
  /// </summary>
  private static string DelegatesSource()
  {
    return "Public Class Sample" + "\r" + "	Public Delegate Sub myVoidDelegate(ByVal i As Integer)" + "\r" + "	Public voidDelegateVar As myVoidDelegate" + "\r" + "" + "\r" + "	Private Sub Method()" + "\r" + "		voidDelegateVar = New myVoidDelegate(AddressOf instanceMethod)" + "\r" + "" + "\r" + "		voidDelegateVar = Sub(i) instanceMethod(i)" + "\r" + "" + "\r" + "		'invoke the delegate:" + "\r" + "		voidDelegateVar(0)" + "\r" + "	End Sub" + "\r" + "End Class";
  }

  /// <summary>
  /// The delegate type becomes a nested class holding a function and an optional instance. invoke
  /// calls method(i) when the instance is None and method(instance, i) otherwise. So the AddressOf
  /// form passes the class-level function together with self, while the lambda passes None. Calling
  /// the delegate becomes .invoke(0).
  /// </summary>
  private static string DelegatesTarget()
  {
    return "class Sample:" + "\r" + "" + "\r" + "    def __init__(self):" + "\r" + "        #instance fields found by VB to Python Converter:" + "\r" + "        self.voidDelegateVar = Sample.myVoidDelegate(Sample.None, self)" + "\r" + "" + "\r" + "    class myVoidDelegate:" + "\r" + "        def __init__(self, method, instance):" + "\r" + "            self._method = method" + "\r" + "            self._instance = instance" + "\r" + "" + "\r" + "        def invoke(self, i):" + "\r" + "            if self._instance is None:" + "\r" + "                self._method(i)" + "\r" + "            else:" + "\r" + "                self._method(self._instance, i)" + "\r" + "" + "\r" + "    def _Method(self):" + "\r" + "        self.voidDelegateVar = Sample.myVoidDelegate(Sample.instanceMethod, self)" + "\r" + "" + "\r" + "        self.voidDelegateVar = Sample.myVoidDelegate(lambda i : instanceMethod(i), None)" + "\r" + "" + "\r" + "        #invoke the delegate:" + "\r" + "        voidDelegateVar.invoke(0)";
  }

  /// <summary>
  /// Covers block If/ElseIf/Else, single-line If with and without an Else chain, If without Then,
  /// the If operator and the IIf function, each used nested and with a compound condition.
  /// </summary>
  private static string IfElseSource()
  {
    return "Public Sub IfElse()" + "\r" + "	If a Then" + "\r" + "		'..." + "\r" + "	ElseIf b Then" + "\r" + "		'..." + "\r" + "	Else" + "\r" + "		If c Then" + "\r" + "			'..." + "\r" + "		End If" + "\r" + "" + "\r" + "		If d Then x = 2" + "\r" + "" + "\r" + "		If e Then Exit Function" + "\r" + "" + "\r" + "		'VB allows omission of 'Then':" + "\r" + "		If f" + "\r" + "			'..." + "\r" + "		End If" + "\r" + "" + "\r" + "		'bad style:" + "\r" + "		Dim x As Integer" + "\r" + "		If True Then x = 1 Else If False Then x = 2 Else x = 3" + "\r" + "	End If" + "\r" + "End Sub" + "\r" + "" + "\r" + "Public Sub IfOperator()" + "\r" + "	Dim s1, s2, s3, s4 As String" + "\r" + "	Dim b1, b2 As Boolean" + "\r" + "	s1 = If(b1, s2, s3)" + "\r" + "	s1 = If(b1, IIf(b2, s2, s3), s4)" + "\r" + "	s1 = If( b1 OrElse b2, s2, s3 )" + "\r" + "End Sub" + "\r" + "" + "\r" + "Public Sub IIfFunction()" + "\r" + "	Dim s1, s2, s3, s4 As String" + "\r" + "	Dim b1, b2 As Boolean" + "\r" + "	s1 = IIf(b1, s2, s3)" + "\r" + "	s1 = IIf(b1, IIf(b2, s2, s3), s4)" + "\r" + "	s1 = IIf( b1 OrElse b2, s2, s3 )" + "\r" + "End Sub";
  }

  /// <summary>
  /// Both If(c, a, b) and IIf(c, a, b) become a if c else b, so IfOperator and IIfFunction produce
  /// identical bodies. A nested call is wrapped in parentheses, as in (s2 if b2 else s3) if b1 else
  /// s4, and b1 OrElse b2 becomes (b1 or b2). The one-line If True Then ... Else If ... Else chain
  /// expands to if/elif/else, and Exit Function inside this Sub becomes a bare return.
  /// </summary>
  private static string IfElseTarget()
  {
    return "def IfElse(self):" + "\r" + "    if a:" + "\r" + "        #..." + "\r" + "        pass" + "\r" + "    elif b:" + "\r" + "        #..." + "\r" + "        pass" + "\r" + "    else:" + "\r" + "        if c:" + "\r" + "            #..." + "\r" + "            pass" + "\r" + "" + "\r" + "        if d:" + "\r" + "            x = 2" + "\r" + "" + "\r" + "        if e:" + "\r" + "            return" + "\r" + "" + "\r" + "        #VB allows omission of 'Then':" + "\r" + "        if f:" + "\r" + "            #..." + "\r" + "            pass" + "\r" + "" + "\r" + "        #bad style:" + "\r" + "        x = 0" + "\r" + "        if True:" + "\r" + "            x = 1" + "\r" + "        elif False:" + "\r" + "            x = 2" + "\r" + "        else:" + "\r" + "            x = 3" + "\r" + "" + "\r" + "def IfOperator(self):" + "\r" + "    s1 = None" + "\r" + "    s2 = None" + "\r" + "    s3 = None" + "\r" + "    s4 = None" + "\r" + "    b1 = False" + "\r" + "    b2 = False" + "\r" + "    s1 = s2 if b1 else s3" + "\r" + "    s1 = (s2 if b2 else s3) if b1 else s4" + "\r" + "    s1 = s2 if (b1 or b2) else s3" + "\r" + "" + "\r" + "def IIfFunction(self):" + "\r" + "    s1 = None" + "\r" + "    s2 = None" + "\r" + "    s3 = None" + "\r" + "    s4 = None" + "\r" + "    b1 = False" + "\r" + "    b2 = False" + "\r" + "    s1 = s2 if b1 else s3" + "\r" + "    s1 = (s2 if b2 else s3) if b1 else s4" + "\r" + "    s1 = s2 if (b1 or b2) else s3";
  }

  /// <summary>
  /// An interface with an event, a Sub, a Function and a ReadOnly property, plus a class that
  /// implements each member through an Implements clause.
  /// </summary>
  private static string InterfacesSource()
  {
    return "Public Interface SampleInterface" + "\r" + "	Event InterfaceEvent As EventHandler" + "\r" + "	Sub InterfaceSub()" + "\r" + "	Function InterfaceFunction() As Short" + "\r" + "	ReadOnly Property InterfaceProperty() As Integer" + "\r" + "End Interface" + "\r" + "" + "\r" + "Public Class UseInterface" + "\r" + "	Implements SampleInterface" + "\r" + "" + "\r" + "	Public Event InterfaceEvent As EventHandler Implements SampleInterface.InterfaceEvent" + "\r" + "" + "\r" + "	Public Sub InterfaceSub() Implements SampleInterface.InterfaceSub" + "\r" + "	End Sub" + "\r" + "" + "\r" + "	Public Function InterfaceFunction() As Short Implements SampleInterface.InterfaceFunction" + "\r" + "		Return 1" + "\r" + "	End Function" + "\r" + "" + "\r" + "	Public ReadOnly Property InterfaceProperty() As Integer Implements SampleInterface.InterfaceProperty" + "\r" + "		Get" + "\r" + "			Return 2" + "\r" + "		End Get" + "\r" + "	End Property" + "\r" + "End Class";
  }

  /// <summary>
  /// The interface becomes an ordinary class with pass bodies, and the implementing class derives
  /// from it; Implements clauses are dropped. Events are not converted, so each Event line is kept
  /// as a # comment under a note at column 0.
  /// </summary>
  private static string InterfacesTarget()
  {
    return "class SampleInterface:" + "\r" + "#VB TO PYTHON CONVERTER TASK: Events are not converted to Python:" + "\r" + "#    Event InterfaceEvent As EventHandler" + "\r" + "    def InterfaceSub(self):" + "\r" + "        pass" + "\r" + "    def InterfaceFunction(self):" + "\r" + "        pass" + "\r" + "    def get_interface_property(self):" + "\r" + "        pass" + "\r" + "" + "\r" + "class UseInterface(SampleInterface):" + "\r" + "#VB TO PYTHON CONVERTER TASK: Events are not converted to Python:" + "\r" + "#    Public Event InterfaceEvent As EventHandler Implements SampleInterface.InterfaceEvent" + "\r" + "" + "\r" + "    def InterfaceSub(self):" + "\r" + "        pass" + "\r" + "" + "\r" + "    def InterfaceFunction(self):" + "\r" + "        return 1" + "\r" + "" + "\r" + "    def get_interface_property(self):" + "\r" + "        return 2";
  }

  /// <summary>
  /// Only ATab has an explicit value. Later members take the previous value plus one, and the As
  /// Short base type has no counterpart in the target.
  /// </summary>
  private static string EnumsSource()
  {
    return "Public Enum TabSequence As Short" + "\r" + "	ATab = 0" + "\r" + "	BTab" + "\r" + "	CTab" + "\r" + "	DTab" + "\r" + "	ETab" + "\r" + "End Enum";
  }

  /// <summary>
  /// Members become uppercase Enum attributes with the implicit values written out, so BTab through
  /// ETab become 1 to 4. from enum import Enum comes first because the class derives from Enum.
  /// </summary>
  private static string EnumsTarget()
  {
    return "from enum import Enum" + "\r" + "" + "\r" + "class TabSequence(Enum):" + "\r" + "    ATAB = 0" + "\r" + "    BTAB = 1" + "\r" + "    CTAB = 2" + "\r" + "    DTAB = 3" + "\r" + "    ETAB = 4";
  }

  /// <summary>
  /// A VB Module holding an enum, a structure, a constant, a variable and a method; members of a VB
  /// Module are implicitly Shared.
  /// </summary>
  private static string ModulesSource()
  {
    return "Module ModuleSample" + "\r" + "	Public Enum ModuleEnum" + "\r" + "		ValueOne" + "\r" + "		ValueTwo" + "\r" + "	End Enum" + "\r" + "" + "\r" + "	Public Structure ModuleStructure" + "\r" + "		Public x As Integer" + "\r" + "	End Structure" + "\r" + "" + "\r" + "	Public Const ModuleConstant As Long = 100" + "\r" + "	Public ModuleVariable As Short" + "\r" + "	" + "\r" + "	Public Sub ModuleMethod()" + "\r" + "	End Sub" + "\r" + "End Module";
  }

  private static string ModulesTarget()
  {
    return "from enum import Enum" + "\r" + "" + "\r" + "class ModuleSample:" + "\r" + "    class ModuleEnum(Enum):" + "\r" + "        VALUEONE = 0" + "\r" + "        VALUETWO = 1" + "\r" + "" + "\r" + "    class ModuleStructure:" + "\r" + "" + "\r" + "        def __init__(self):" + "\r" + "            #instance fields found by VB to Python Converter:" + "\r" + "            self.x = 0" + "\r" + "" + "\r" + "" + "\r" + "    MODULECONSTANT = 100" + "\r" + "    ModuleVariable = 0" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def ModuleMethod():" + "\r" + "        pass";
  }

  /// <summary>
  /// VB lets a caller skip any optional argument by leaving its slot empty, as in SubTwo(, b) and
  /// SubThree(,).
  /// </summary>
  private static string OptionalParametersSource()
  {
    return "Public Sub SubOne(ByVal x As Single, _" + "\r" + "	Optional ByVal y As Integer = 1, _" + "\r" + "	Optional ByVal z As Long = 2)" + "\r" + "End Sub" + "\r" + "" + "\r" + "Public Sub SubTwo(Optional ByVal x As Single = 3, _" + "\r" + "	Optional ByVal y As Integer = 4)" + "\r" + "End Sub" + "\r" + "" + "\r" + "Public Function SubThree(Optional ByVal x As Single = 5, _" + "\r" + "	Optional ByVal y() As Integer = Nothing) As Integer" + "\r" + "	Return 0" + "\r" + "End Function" + "\r" + "" + "\r" + "Private Sub SubFour()" + "\r" + "" + "\r" + "	Dim a As Single = 1" + "\r" + "	Dim b As Integer = 2" + "\r" + "	Dim c As Long = 3" + "\r" + "" + "\r" + "	SubOne(a, b, c)" + "\r" + "	SubOne(a, b)" + "\r" + "	SubOne(a)" + "\r" + "" + "\r" + "	SubTwo(a, b)" + "\r" + "	SubTwo(, b)" + "\r" + "	SubTwo(a)" + "\r" + "	SubTwo(,)" + "\r" + "" + "\r" + "	Dim i As Integer" + "\r" + "	Dim d() As Integer" + "\r" + "	i = SubThree(a, d)" + "\r" + "	i = SubThree(, d)" + "\r" + "	i = SubThree(a)" + "\r" + "	i = SubThree(,)" + "\r" + "" + "\r" + "End Sub";
  }

  /// <summary>
  /// Defaults carry over into the Python signatures. A skipped slot before a supplied argument is
  /// filled with the declared default, so SubTwo(, b) becomes SubTwo(3, b), while trailing
  /// omissions stay omitted, so SubOne(a) keeps one argument. An all-empty call writes every
  /// default: SubTwo(,) becomes (3, 4) and SubThree(,) becomes (5, None). Calls gain self. because
  /// the subs are members.
  /// </summary>
  private static string OptionalParametersTarget()
  {
    return "def SubOne(self, x, y = 1, z = 2):" + "\r" + "    pass" + "\r" + "" + "\r" + "def SubTwo(self, x = 3, y = 4):" + "\r" + "    pass" + "\r" + "" + "\r" + "def SubThree(self, x = 5, y = None):" + "\r" + "    return 0" + "\r" + "" + "\r" + "def _SubFour(self):" + "\r" + "" + "\r" + "    a = 1" + "\r" + "    b = 2" + "\r" + "    c = 3" + "\r" + "" + "\r" + "    self.SubOne(a, b, c)" + "\r" + "    self.SubOne(a, b)" + "\r" + "    self.SubOne(a)" + "\r" + "" + "\r" + "    self.SubTwo(a, b)" + "\r" + "    self.SubTwo(3, b)" + "\r" + "    self.SubTwo(a)" + "\r" + "    self.SubTwo(3, 4)" + "\r" + "" + "\r" + "    i = 0" + "\r" + "    d = None" + "\r" + "    i = self.SubThree(a, d)" + "\r" + "    i = self.SubThree(5, d)" + "\r" + "    i = self.SubThree(a)" + "\r" + "    i = self.SubThree(5, None)";
  }

  /// <summary>
  /// Defines Shared Operator overloads on SomeType for arithmetic, logical, shift, unary and
  /// relational operators, then applies each one in CallOperators.
  /// </summary>
  private static string OperatorOverloadingSource()
  {
    return "Public Class SomeType" + "\r" + "	Private IntValue As Integer" + "\r" + "	Private BoolValue As Boolean" + "\r" + "" + "\r" + "	Public Shared Operator Not(ByVal X As SomeType) As SomeType" + "\r" + "		Return Nothing" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator Mod(ByVal X As SomeType, ByVal Y As Integer) As Integer" + "\r" + "		Return X.IntValue Mod Y" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator And (ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue And Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator Or (ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue Or Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator Xor (ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue Xor Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator +(ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue + Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator +(ByVal X As SomeType) As SomeType" + "\r" + "		Return Nothing" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator -(ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue - Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator -(ByVal X As SomeType) As SomeType" + "\r" + "		Return Nothing" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator *(ByVal X As SomeType, ByVal Y As SomeType) As Integer" + "\r" + "		Return X.IntValue * Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator /(ByVal X As SomeType, ByVal Y As SomeType) As Double" + "\r" + "		Return X.IntValue / Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator =(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue = Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator <>(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue <> Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator <(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue < Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator <=(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue <= Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator >(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue > Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator >=(ByVal X As SomeType, ByVal Y As SomeType) As Boolean" + "\r" + "		Return X.IntValue >= Y.IntValue" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator <<(ByVal X As SomeType, ByVal Y As Integer) As SomeType" + "\r" + "		Return Nothing" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Shared Operator >>(ByVal X As SomeType, ByVal Y As Integer) As SomeType" + "\r" + "		Return Nothing" + "\r" + "	End Operator" + "\r" + "" + "\r" + "	Public Sub CallOperators()" + "\r" + "		Dim o As SomeType = Nothing" + "\r" + "" + "\r" + "		'binary operators:" + "\r" + "		Dim i As Integer" + "\r" + "		i = o + o" + "\r" + "		i = o - o" + "\r" + "		i = o * o" + "\r" + "		i = o / o" + "\r" + "		i = o Mod 2" + "\r" + "		b = o And o" + "\r" + "		b = o Or o" + "\r" + "		o = o << 2" + "\r" + "		o = o >> 2" + "\r" + "		b = o Xor o" + "\r" + "" + "\r" + "		'unary operators:" + "\r" + "		o = +o" + "\r" + "		o = -o" + "\r" + "		o = Not o" + "\r" + "" + "\r" + "		'relational operators:" + "\r" + "		Dim u As SomeType = Nothing" + "\r" + "		b = o = u" + "\r" + "		b = o <> u" + "\r" + "		b = o < u" + "\r" + "		b = o <= u" + "\r" + "		b = o > u" + "\r" + "		b = o >= u" + "\r" + "	End Sub" + "\r" + "End Class";
  }

  private static string OperatorOverloadingTarget()
  {
    return "import math" + "\r" + "" + "\r" + "class SomeType:" + "\r" + "" + "\r" + "    def __init__(self):" + "\r" + "        #instance fields found by VB to Python Converter:" + "\r" + "        self._IntValue = 0" + "\r" + "        self._BoolValue = False" + "\r" + "" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_logical_not(X):" + "\r" + "        return None" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_mod(X, Y):" + "\r" + "        return math.fmod(X._IntValue, Y)" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_bitwise_and(X, Y):" + "\r" + "        return X._IntValue & Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_bitwise_or(X, Y):" + "\r" + "        return X._IntValue | Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_xor(X, Y):" + "\r" + "        return X._IntValue ^ Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_add(X, Y):" + "\r" + "        return X._IntValue + Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_unary_plus(X):" + "\r" + "        return None" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_subtract(X, Y):" + "\r" + "        return X._IntValue - Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_unary_negation(X):" + "\r" + "        return None" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_multiply(X, Y):" + "\r" + "        return X._IntValue * Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_divide(X, Y):" + "\r" + "        return X._IntValue / float(Y._IntValue)" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_equals (X, Y):" + "\r" + "        return X._IntValue == Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_not_equals(X, Y):" + "\r" + "        return X._IntValue != Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_less_than(X, Y):" + "\r" + "        return X._IntValue < Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_less_than_or_equals (X, Y):" + "\r" + "        return X._IntValue <= Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_greater_than(X, Y):" + "\r" + "        return X._IntValue > Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_greater_than_or_equals (X, Y):" + "\r" + "        return X._IntValue >= Y._IntValue" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_left_shift(X, Y):" + "\r" + "        return None" + "\r" + "" + "\r" + "    @staticmethod" + "\r" + "    def op_right_shift(X, Y):" + "\r" + "        return None" + "\r" + "" + "\r" + "    def CallOperators(self):" + "\r" + "        o = None" + "\r" + "" + "\r" + "        #binary operators:" + "\r" + "        i = 0" + "\r" + "        i = SomeType.op_add(o, o)" + "\r" + "        i = SomeType.op_subtract(o, o)" + "\r" + "        i = SomeType.op_multiply(o, o)" + "\r" + "        i = SomeType.op_divide(o, o)" + "\r" + "        i = SomeType.op_mod(o, 2)" + "\r" + "        b = SomeType.op_bitwise_and(o, o)" + "\r" + "        b = SomeType.op_bitwise_or(o, o)" + "\r" + "        o = SomeType.op_left_shift(o, 2)" + "\r" + "        o = SomeType.op_right_shift(o, 2)" + "\r" + "        b = SomeType.op_xor(o, o)" + "\r" + "" + "\r" + "        #unary operators:" + "\r" + "        o = SomeType.op_unary_plus(o)" + "\r" + "        o = SomeType.op_unary_negation(o)" + "\r" + "        o = SomeType.op_logical_not(o)" + "\r" + "" + "\r" + "        #relational operators:" + "\r" + "        u = None" + "\r" + "        b = SomeType.op_equals(o, u)" + "\r" + "        b = SomeType.op_not_equals(o, u)" + "\r" + "        b = SomeType.op_less_than(o, u)" + "\r" + "        b = SomeType.op_less_than_or_equals(o, u)" + "\r" + "        b = SomeType.op_greater_than(o, u)" + "\r" + "        b = SomeType.op_greater_than_or_equals(o, u)";
  }
}
