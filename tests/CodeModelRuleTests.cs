/*
 * Feeds small VB snippets through PythonConverter.ConvertSnippet and checks for exact Python
 * fragments that show how the converter resolves declarations: private renaming, base
 * constructors, qualification of shared and module members, properties, operators, named arguments
 * and ByRef holders. Every test goes through the local Convert helper, which resets shared static
 * state and turns CRLF into LF, so the expected text uses "\n". Tests that change a static option
 * restore it in a finally block so later tests see the defaults.
 */
using Xunit;

public class CodeModelRuleTests
{
	/// <summary>
	/// A shared fixture with a private field, a property backed by _name, a private function with
	/// two optional parameters, and calls by name, so one conversion covers renaming, argument
	/// filling and getter and setter calls.
	/// </summary>
	private const string Account = "Public Class Account\r\n    Private balance As Integer\r\n    Private _name As String\r\n    Public Property Name() As String\r\n        Get\r\n            Return _name\r\n        End Get\r\n        Set(ByVal value As String)\r\n            _name = value\r\n        End Set\r\n    End Property\r\n    Private Function Helper(ByVal a As Integer, Optional ByVal b As Integer = 5, Optional ByVal c As Integer = 7) As Integer\r\n        Return a + b + c\r\n    End Function\r\n    Private partner As Account\r\n    Public Sub Run(ByVal other As Account)\r\n        partner.Name = Name\r\n        Dim i As Integer = Helper(1, c:=3)\r\n        i = Helper(c:=1, a:=2)\r\n        other.Name = \"me\"\r\n        Name = other.Name\r\n        balance = i\r\n    End Sub\r\nEnd Class\r\n";

	private static string Convert(string vb)
	{
		// LimitedVersion is a static flag, and the free-edition test sets it to true, so each
		// conversion resets it before running.
		App.LimitedVersion = false;
		return PythonConverter.ConvertSnippet(vb).Replace("\r\n", "\n");
	}

	[Fact]
	public void PrivateMembersAreRenamedEverywhere()
	{
		string python = Convert(Account);
		// A private member gets one leading underscore, and the optional defaults 5 and 7 stay in
		// the Python signature.
		Assert.Contains("def _Helper(self, a, b = 5, c = 7):", python);
		Assert.Contains("self._balance = i", python);
		// The backing field _name already starts with an underscore, so adding one more gives
		// __name.
		Assert.Contains("return self.__name", python);
		// Writing Me.total qualifies the field the same way as bare total, giving self._total.
		Assert.Contains("        self._total = 1", Convert("Class A\r\n    Private total As Integer\r\n    Sub M()\r\n        Me.total = 1\r\n    End Sub\r\nEnd Class\r\n"));
		try
		{
			// With two underscores the private function becomes __Helper; the finally block puts
			// back 1, which every other assertion expects.
			Options.Python.PrivateUnderscores = 2;
			Assert.Contains("i = self.__Helper(1, 5, 3)", Convert(Account));
		}
		finally
		{
			Options.Python.PrivateUnderscores = 1;
		}
	}

	[Fact]
	public void DerivedConstructorsRunTheBaseConstructorFirst()
	{
		string python = Convert("Class Base\r\n    Protected items As New List(Of String)\r\nEnd Class\r\nClass Tagged\r\n    Inherits Base\r\n    Private tag As String\r\n    Sub New(ByVal t As String)\r\n        tag = t\r\n    End Sub\r\nEnd Class\r\nClass Counted\r\n    Inherits Base\r\n    Private extra As Integer = 5\r\nEnd Class\r\nClass Named\r\n    Inherits Base\r\n    Sub New()\r\n        MyBase.New()\r\n    End Sub\r\nEnd Class\r\n");
		// Tagged declares its own constructor, and super().__init__() is placed before its body.
		Assert.Contains("class Tagged(Base):\n    def __init__(self, t):\n        super().__init__()\n", python);
		// Counted has no constructor, only a field initializer, so an __init__ is generated and
		// starts with the base call.
		Assert.Contains("class Counted(Base):\n\n    def __init__(self):\n        super().__init__()\n", python);
		// Named already calls MyBase.New, so from "class Named" to the end the text contains
		// exactly one "super" and the base call is not doubled.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(python.Substring(python.IndexOf("class Named")), "super"));
		// Base gets a generated __init__ for its New List initializer, and the body opens with a
		// comment line.
		Assert.Contains("class Base:\n\n    def __init__(self):\n        #", python);
	}

	[Fact]
	public void FieldsAreQualifiedByWhereTheyAreDeclared()
	{
		string python = Convert("Module Util\r\n    Public Const Limit As Integer = 10\r\n    Public Counter As Integer\r\nEnd Module\r\nClass Box\r\n    Public Shared Count As Integer\r\n    Private name As String\r\n    Sub M(ByVal other As Box)\r\n        Count += Limit\r\n        Counter = Counter + 1\r\n        other.name = name\r\n        Me.Count -= 1\r\n    End Sub\r\n    Function Tag(ByVal n As Integer) As String\r\n        Return Count & n\r\n    End Function\r\nEnd Class\r\n");
		// Shared Count is qualified by its class even when written as Me.Count, module members
		// take the module name, the constant is upper-cased to LIMIT, and the private name on
		// another instance becomes other._name.
		Assert.Contains("        Box.Count += Util.LIMIT\n        Util.Counter = Util.Counter + 1\n        other._name = self._name\n        Box.Count -= 1", python);
		// Count is an Integer, so joining it with & wraps it in str.
		Assert.Contains("return str(Box.Count) + str(n)", python);
		// A shared field of a nested class is qualified by its full path, Outer.Inner.Depth.
		Assert.Contains("return Outer.Inner.Depth * 2", Convert("Class Outer\r\n    Class Inner\r\n        Shared Depth As Integer = 2\r\n        Function Twice() As Integer\r\n            Return Depth * 2\r\n        End Function\r\n    End Class\r\nEnd Class\r\n"));
	}

	[Fact]
	public void TypesOfANamespaceKeepTheirPathsAndOwnMembers()
	{
		string python = Convert("Namespace Shop\r\n    Module Store\r\n        Public Items As New List(Of String)\r\n        Sub Add(ByVal item As String)\r\n            Items.Add(item)\r\n        End Sub\r\n    End Module\r\n    Class Outer\r\n        Class Inner\r\n            Public Shared Depth As Integer\r\n        End Class\r\n        Sub Run()\r\n            Store.Add(Store.Items(0))\r\n            Inner.Depth = 1\r\n        End Sub\r\n    End Class\r\nEnd Namespace\r\n");
		// Inside a namespace, module members keep the namespace path Shop.Store, and List.Add on
		// Items becomes append.
		Assert.Contains("            Shop.Store.Items.append(item)", python);
		Assert.Contains("            Shop.Store.Add(Shop.Store.Items[0])\n            Shop.Outer.Inner.Depth = 1", python);
		// Add on a user class is left as Add, because the mapping to append applies only to
		// collection types.
		Assert.Contains("bag.Add(\"a\")", Convert("Class TodoList\r\n    Sub Add(ByVal s As String)\r\n    End Sub\r\nEnd Class\r\nModule M\r\n    Sub Main()\r\n        Dim bag As New TodoList()\r\n        bag.Add(\"a\")\r\n    End Sub\r\nEnd Module\r\n"));
	}

	[Fact]
	public void DictionaryPairsTakeTheirTypeArguments()
	{
		string python = Convert("Class Item\r\n    Public Size As Integer\r\nEnd Class\r\nModule M\r\n    Sub Main()\r\n        Dim counts As New Dictionary(Of String, Integer)\r\n        For Each kv In counts\r\n            Console.WriteLine(kv.Key & \"=\" & kv.Value)\r\n        Next\r\n        Dim items As New Dictionary(Of Integer, Item)\r\n        For Each pair As KeyValuePair(Of Integer, Item) In items\r\n            Console.WriteLine(pair.Key & \":\" & pair.Value.Size)\r\n        Next\r\n    End Sub\r\nEnd Module\r\n");
		// Iterating a dictionary yields pairs, so Key becomes [0] and Value becomes [1]; only the
		// Integer value needs str, because the key is a String.
		Assert.Contains("print(kv[0] + \"=\" + str(kv[1]))", python);
		// With the pair type spelled out, the Integer key is wrapped in str and Value.Size
		// resolves through Item.
		Assert.Contains("print(str(pair[0]) + \":\" + str(pair[1].Size))", python);
	}

	[Fact]
	public void MembersOfATypeParameterTakeTheVariablesTypeArgument()
	{
		string python = Convert("Class Pair(Of TKey, TValue)\r\n    Public First As TKey\r\n    Public Function Second() As TValue\r\n        Return Nothing\r\n    End Function\r\nEnd Class\r\nModule M\r\n    Sub Main()\r\n        Dim q As New Pair(Of Integer, String)\r\n        Console.WriteLine(q.First & \" \" & q.Second())\r\n    End Sub\r\nEnd Module\r\n");
		// Type arguments are substituted: First is TKey = Integer and gets str, while Second()
		// returns TValue = String and is left bare.
		Assert.Contains("print(str(q.First) + \" \" + q.Second())", python);
	}

	[Fact]
	public void CollectionFieldsUseTheirTypesMembers()
	{
		string python = Convert("Class Inv\r\n    Private tags As New HashSet(Of String)\r\n    Private items As New Dictionary(Of String, Integer)\r\n    Sub Run(ByVal line As String)\r\n        tags.Add(line.Split(\"=\"c)(0))\r\n        For Each kv In items\r\n            Console.WriteLine(kv.Key)\r\n        Next\r\n    End Sub\r\nEnd Class\r\n");
		// Fields typed as collections use that type's members: HashSet.Add becomes add, a
		// dictionary is iterated through .items(), and indexing Split's result gives [0].
		Assert.Contains("        self._tags.add(line.split(\"=\")[0])\n        for kv in self._items.items():\n            print(kv[0])", python);
		python = Convert("Dim nums As New List(Of Integer)\r\nnums.Sort(Function(x, y) x - y)\r\nDim words() As String = {\"a\"}\r\nConsole.WriteLine(String.Join(\",\", nums) + String.Join(\",\", words))\r\n");
		// A two-argument comparison lambda passed to Sort is wrapped in functools.cmp_to_key.
		Assert.Contains("nums.sort(key=functools.cmp_to_key(lambda x, y : x - y))", python);
		// Joining a list of Integers maps str over it first, while a String array is joined as it
		// is.
		Assert.Contains("print(\",\".join(map(str, nums)) + \",\".join(words))", python);
		// The walrus assigns v inside the test; "or True" keeps the test true even when the stored
		// value is falsy, such as 0.
		Assert.Contains("if (\"a\" in d and ((v := d[\"a\"]) or True)):", Convert("Dim d As New Dictionary(Of String, Integer)\r\nDim v As Integer\r\nIf d.TryGetValue(\"a\", v) Then\r\n    Console.WriteLine(v)\r\nEnd If\r\n"));
		// Find becomes the first match or None, Exists becomes any, and RemoveRange(1, 2) takes
		// start 1 and count 2, so it becomes del nums[1:3].
		Assert.Contains("big = next(filter(lambda x : x > 3, nums), None)\nfound = any(map(lambda x : x == 5, nums))\ndel nums[1:3]", Convert("Dim nums As New List(Of Integer)\r\nDim big As Integer = nums.Find(Function(x) x > 3)\r\nDim found As Boolean = nums.Exists(Function(x) x = 5)\r\nnums.RemoveRange(1, 2)\r\n"));
		// Queue Peek and Dequeue read and pop index 0, Stack Peek and Pop use the last item, and
		// only the Integer stack results are wrapped in str.
		Assert.Contains("print(q[0] + q.pop(0) + str(st[-1]) + str(st.pop()))", Convert("Dim q As New Queue(Of String)\r\nDim st As New Stack(Of Integer)\r\nConsole.WriteLine(q.Peek() & q.Dequeue() & st.Peek() & st.Pop())\r\n"));
		Assert.Contains("a.sort()\nprint(a.index(3))", Convert("Dim a() As Integer = {5, 3}\r\nArray.Sort(a)\r\nConsole.WriteLine(Array.IndexOf(a, 3))\r\n"));
	}

	[Fact]
	public void MethodsPassedAsValuesAreBoundAndCalledThroughTheirFields()
	{
		string python = Convert("Class Worker\r\n    Private log As Action(Of String)\r\n    Sub New()\r\n        log = AddressOf Write\r\n    End Sub\r\n    Private Sub Write(ByVal s As String)\r\n    End Sub\r\n    Sub Go(ByVal apply As Action(Of Action(Of String)))\r\n        log(\"start\")\r\n        apply(AddressOf Write)\r\n    End Sub\r\nEnd Class\r\n");
		// AddressOf a private method becomes the bound method self._Write stored in the renamed
		// field.
		Assert.Contains("        self._log = self._Write", python);
		// Calling a delegate field calls the field directly, and passing AddressOf as an argument
		// passes the bound method.
		Assert.Contains("        self._log(\"start\")\n        apply(self._Write)", python);
	}

	[Fact]
	public void NestedClassesOfOneNameKeepTheirOwnFields()
	{
		string python = Convert("Class A\r\n    Class Node\r\n        Public V As Integer\r\n    End Class\r\nEnd Class\r\nClass B\r\n    Class Node\r\n        Public K As String = \"r\"\r\n    End Class\r\nEnd Class\r\n");
		// Each Node keeps its own fields: A.Node sets V to 0 and its body ends before class B
		// starts.
		Assert.Contains("            self.V = 0\n\nclass B:", python);
		// The output ends with B.Node's own initializer, so the two same-named nested classes were
		// not merged.
		Assert.EndsWith("            self.K = \"r\"", python.TrimEnd());
	}

	[Fact]
	public void MethodsNamedLikeBuiltInFunctionsAreCalledAsTheirOwn()
	{
		string python = Convert("Class P\r\n    Sub Print(ByVal s As String)\r\n        Console.WriteLine(s)\r\n    End Sub\r\n    Function Left(ByVal s As String) As Integer\r\n        Return Len(s)\r\n    End Function\r\n    Sub Go()\r\n        Dim t As Integer = Left(\"abc\")\r\n    End Sub\r\nEnd Class\r\n");
		// Methods named Print and Left keep their names, while the built-in Len inside them still
		// becomes len.
		Assert.Contains("    def Print(self, s):\n        print(s)\n    def Left(self, s):\n        return len(s)", python);
		// A call to the class's own Left resolves to the method as self.Left rather than to a
		// built-in.
		Assert.Contains("t = self.Left(\"abc\")", python);
	}

	[Fact]
	public void OverloadedOperatorsAreStaticMethodsCalledForTheirUses()
	{
		string python = Convert("Class V\r\n    Public Shared Operator +(ByVal a As V, ByVal b As V) As V\r\n        Return a\r\n    End Operator\r\n    Sub Run(ByVal a As V, ByVal n As Integer)\r\n        Dim c As New V()\r\n        c += a\r\n        n += 2\r\n    End Sub\r\nEnd Class\r\n");
		// Compound assignment on a type with an overloaded + becomes a call to the static
		// V.op_add, while n += 2 on an Integer stays as written.
		Assert.Contains("        c = V.op_add(c, a)\n        n += 2", python);
		// A Narrowing CType operator becomes the static op_explicit, with no self parameter.
		Assert.Contains("    def op_explicit(v):", Convert("Class V\r\n    Public Shared Narrowing Operator CType(ByVal v As V) As Integer\r\n        Return 1\r\n    End Operator\r\nEnd Class\r\n"));
	}

	[Fact]
	public void NamedAndOmittedArgumentsTakeTheirPlacesAndDefaults()
	{
		string python = Convert(Account);
		// Helper(1, c:=3) takes a = 1, fills b from its default 5 and puts c = 3, giving (1, 5,
		// 3).
		Assert.Contains("i = self._Helper(1, 5, 3)", python);
		// Helper(c:=1, a:=2) is reordered into place as a = 2, b = 5 by default and c = 1.
		Assert.Contains("i = self._Helper(2, 5, 1)", python);
		python = Convert("Module M\r\n    Sub Pay(Optional rate As Decimal = 0.5D, Optional sep As Char = \",\"c)\r\n    End Sub\r\n    Function Sum(ParamArray v() As Integer) As Integer\r\n        Return 0\r\n    End Function\r\n    Sub Main()\r\n        Dim a() As Integer = {1, 2}\r\n        Console.WriteLine(Sum(a) + Sum(1, 2))\r\n    End Sub\r\nEnd Module\r\n");
		// The D suffix is dropped from the default, and the Char literal becomes a one-character
		// string.
		Assert.Contains("def Pay(rate = 0.5, sep = \",\"):", python);
		// An enum member used as a default is written in upper case, Mode.SLOW.
		Assert.Contains("def Run(m = Mode.SLOW):", Convert("Enum Mode\r\n    Slow\r\nEnd Enum\r\nModule M\r\n    Sub Run(Optional ByVal m As Mode = Mode.Slow)\r\n    End Sub\r\nEnd Module\r\n"));
		// Passing an array to a ParamArray spreads it with *a, loose arguments pass as they are,
		// and both calls are qualified by the module.
		Assert.Contains("print(M.Sum(*a) + M.Sum(1, 2))", python);
		// Named constructor arguments are placed and defaulted the same way, giving (2, 5, 1).
		Assert.Contains("q = P(2, 5, 1)", Convert("Class P\r\n    Sub New(ByVal a As Integer, Optional ByVal b As Integer = 5, Optional ByVal c As Integer = 7)\r\n    End Sub\r\n    Shared Sub Run()\r\n        Dim q As P = New P(c:=1, a:=2)\r\n    End Sub\r\nEnd Class\r\n"));
	}

	[Fact]
	public void ConstructionsWithNoArgumentsLeaveOutOptionalParameters()
	{
		string python = Convert("Class P\r\n    Sub New(Optional ByVal a As Integer = 5, ByVal ParamArray b() As Integer)\r\n    End Sub\r\n    Shared Sub Run()\r\n        Dim q As New P()\r\n        Dim r As P = New P\r\n    End Sub\r\nEnd Class\r\n");
		// A construction with no arguments, with or without parentheses, becomes P(): the default
		// 5 is not written in and the ParamArray stays empty.
		Assert.Contains("q = P()\n        r = P()", python);
	}

	[Fact]
	public void PropertyAccessBecomesGetterAndSetterCalls()
	{
		string python = Convert(Account);
		// Property Name becomes a get_name method; the converted names are in lowercase snake
		// case.
		Assert.Contains("def get_name(self):", python);
		Assert.Contains("other.set_name(\"me\")", python);
		// Assigning one property from another becomes a setter call whose argument is the getter
		// call.
		Assert.Contains("self.set_name(other.get_name())", python);
		// The private partner field is renamed to _partner before its property is set.
		Assert.Contains("self._partner.set_name(self.get_name())", python);
		python = Convert("Class Node\r\n    Property Value As Integer\r\n        Get\r\n            Return 0\r\n        End Get\r\n        Set(ByVal x As Integer)\r\n        End Set\r\n    End Property\r\n    Function Self() As Node\r\n        Return Me\r\n    End Function\r\n    ReadOnly Property NextNode As Node\r\n        Get\r\n            Return Me\r\n        End Get\r\n    End Property\r\n    Sub Run(ByVal p As Node)\r\n        Dim lst As New List(Of Node)\r\n        Dim a As Integer = p.Self().Value + lst(0).Value\r\n        p.NextNode.Value = a\r\n        Dim b = p.Self()\r\n        b.Value = a\r\n        Dim all(1) As Node\r\n        all(0).Value = a\r\n        peers(0).Value = a\r\n    End Sub\r\n    Private peers As New List(Of Node)()\r\nEnd Class\r\n");
		// The field peers is declared after Run and is still recognized, renamed and resolved to
		// Node, so the indexed element uses set_value.
		Assert.Contains("self._peers[0].set_value(a)", python);
		// An element of a Node array also resolves to Node, so its property is set through
		// set_value.
		Assert.Contains("all[0].set_value(a)", python);
		// NextNode becomes get_next_node, and b, declared without a type, takes Node from
		// p.Self(), so b.Value becomes a setter call.
		Assert.Contains("a = p.Self().get_value() + lst[0].get_value()\n        p.get_next_node().set_value(a)\n        b = p.Self()\n        b.set_value(a)", python);
		python = Convert("Interface INamed\r\n    Property Name As String\r\n    ReadOnly Property Code As Integer\r\nEnd Interface\r\nClass P\r\n    Implements INamed\r\n    Public Property Name As String Implements INamed.Name\r\n    Public ReadOnly Property Code As Integer Implements INamed.Code\r\n    Sub New(ByVal c As Integer)\r\n        Code = c\r\n    End Sub\r\nEnd Class\r\n");
		// An auto-implemented property gets a getter that reads the backing field self.__Name.
		Assert.Contains("    def get_name(self):\n        return self.__Name", python);
		// A Default property is read through get, while any other parameterized property keeps its
		// own name, as in get_thing.
		Assert.Contains("s = b.get(1) + b.get_thing(1)", Convert("Class Bag\r\n    Default ReadOnly Property Item(ByVal i As Integer) As String\r\n        Get\r\n            Return \"x\"\r\n        End Get\r\n    End Property\r\n    ReadOnly Property Thing(ByVal i As Integer) As String\r\n        Get\r\n            Return \"y\"\r\n        End Get\r\n    End Property\r\n    Sub Run(ByVal b As Bag)\r\n        Dim s As String = b(1) + b.Thing(1)\r\n    End Sub\r\nEnd Class\r\n"));
		// Backing fields are initialized first, then after a blank line the constructor body
		// assigns the read-only Code straight to its backing field, since it has no setter.
		Assert.Contains("        self.__Name = None\n        self.__Code = 0\n\n        self.__Code = c", python);
		// When the implementing property has a different name, the interface setter set_balance
		// forwards to set_current_balance.
		Assert.Contains("    def set_balance(self, value):\n        self.set_current_balance(value)", Convert("Interface IAccount\r\n    Property Balance As Decimal\r\nEnd Interface\r\nClass Acc\r\n    Implements IAccount\r\n    Property CurrentBalance As Decimal Implements IAccount.Balance\r\n        Get\r\n            Return 0\r\n        End Get\r\n        Set(ByVal value As Decimal)\r\n        End Set\r\n    End Property\r\nEnd Class\r\n"));
	}

	[Fact]
	public void LambdaParametersHaveTheirDeclaredOrElementType()
	{
		string python = Convert("Class Item\r\n    ReadOnly Property Price As Integer\r\n        Get\r\n            Return 1\r\n        End Get\r\n    End Property\r\nEnd Class\r\nModule M\r\n    Sub Main()\r\n        Dim items As New List(Of Item)\r\n        Dim big As Item = items.Find(Function(i) i.Price > 3)\r\n        items.Sort(Function(a As Item, b As Item) a.Price - b.Price)\r\n    End Sub\r\nEnd Module\r\n");
		// A lambda parameter without a type takes the list's element type Item, so Price becomes
		// get_price().
		Assert.Contains("lambda i : i.get_price() > 3", python);
		// Explicitly typed lambda parameters resolve properties the same way.
		Assert.Contains("lambda a, b : a.get_price() - b.get_price()", python);
	}

	[Fact]
	public void OwnToStringIsCalledAsItsMethod()
	{
		string python = Convert("Class Pt\r\n    Public X As Integer\r\n    Public Overrides Function ToString() As String\r\n        Return \"Pt\"\r\n    End Function\r\n    Sub Show(ByVal p As Pt)\r\n        Console.WriteLine(p.ToString() & ToString() & X.ToString())\r\n    End Sub\r\nEnd Class\r\n");
		// A class's own ToString override is called as a method, while ToString on an Integer
		// becomes str.
		Assert.Contains("print(p.ToString() + self.ToString() + str(self.X))", python);
	}

	[Fact]
	public void ByRefArgumentsGoThroughHoldersAndComeBack()
	{
		string python = Convert("Class P\r\n    Private Sub Swap(ByRef x As Integer, ByRef y As Integer)\r\n        Dim t As Integer = x\r\n        x = y\r\n        y = t\r\n    End Sub\r\n    Public Sub Run()\r\n        Dim i As Integer = 1\r\n        Dim j As Integer = 2\r\n        Swap(i, j)\r\n    End Sub\r\nEnd Class\r\n");
		// ByRef parameters are read and written through arg_value inside the method.
		Assert.Contains("        t = x.arg_value\n        x.arg_value = y.arg_value", python);
		// The caller wraps each argument in a RefObject, makes the call, then copies back in
		// reverse order, j before i.
		Assert.Contains("        temp_ref_i = RefObject(i)\n        temp_ref_j = RefObject(j)\n        self._Swap(temp_ref_i, temp_ref_j)\n        j = temp_ref_j.arg_value\n        i = temp_ref_i.arg_value", python);
		// The RefObject class is emitted into the output along with the code that uses it.
		Assert.Contains("class RefObject:", python);
		python = Convert("Module M\r\n    Sub Main()\r\n        Dim x As Double\r\n        System.Double.TryParse(\"2.5\", x)\r\n        If Not Double.TryParse(\"z\", x) Then\r\n            x = 1\r\n        Else\r\n            x += 1\r\n        End If\r\n    End Sub\r\nEnd Module\r\n");
		// Double.TryParse, written with or without the System prefix, goes through
		// TryParseHelper.try_parse_float, and the value is copied back right after the call.
		Assert.Contains("temp_ref_x = RefObject(x)\n        TryParseHelper.try_parse_float(\"2.5\", temp_ref_x)\n        x = temp_ref_x.arg_value", python);
		// The second holder is numbered temp_ref_x2, and when the call is an If condition each
		// branch starts by copying the value back.
		Assert.Contains("            x = 1\n        else:\n            x = temp_ref_x2.arg_value\n            x += 1", python);
		// The emitted helper class includes try_parse_bool, which looks up the stripped,
		// lowercased text in a true/false dictionary.
		Assert.Contains("def try_parse_bool(s, result):\n        try:\n            result.arg_value = {\"true\": True, \"false\": False}[s.strip().lower()]", python);
		python = Convert("Module M\r\n    Function Half(ByRef h As Integer) As Boolean\r\n        Return True\r\n    End Function\r\n    Sub Main()\r\n        Dim h As Integer\r\n        If Half(h) Then\r\n            Console.WriteLine(h)\r\n        End If\r\n        While Half(h)\r\n            Exit While\r\n        End While\r\n    End Sub\r\nEnd Module\r\n");
		// An else branch is added that only copies back, so h is updated on both outcomes even
		// though the VB code had no Else.
		Assert.Contains("        if M.Half(temp_ref_h):\n            h = temp_ref_h.arg_value\n            print(h)\n        else:\n            h = temp_ref_h.arg_value", python);
		// For a While condition the copy-back comes after the loop, and Exit While becomes break.
		Assert.Contains("            break\n        h = temp_ref_h2.arg_value", python);
		python = Convert("Module M\r\n    Function Grow(ByRef x As Integer) As Integer\r\n        Return x\r\n    End Function\r\n    Sub Main()\r\n        Dim a As Integer = 1, b As Integer = 1\r\n        Dim total As Integer = Grow(a) + Grow(b)\r\n        Dim c() As Integer = {1}\r\n        Grow(c(0))\r\n    End Sub\r\nEnd Module\r\n");
		// Two ByRef calls in one expression each get their own holder.
		Assert.Contains("total = M.Grow(temp_ref_a) + M.Grow(temp_ref_b)", python);
		// An array element has no variable name, so its holder is named temp_ref_Object and is
		// written back to c[0].
		Assert.Contains("temp_ref_Object = RefObject(c[0])\n        M.Grow(temp_ref_Object)\n        c[0] = temp_ref_Object.arg_value", python);
	}
}
