/*
 * Rewrites uses of operators declared in the scanned code as calls of the operator methods.
 * ConvertOperatorCalls picks out the expression part of a statement, and ConvertExpression
 * tokenizes it and parses it by precedence into a Node tree. Convert walks the tree bottom-up:
 * leaf operands get their type from Resolve, and an operator node whose operand type declares a
 * matching operator gets a Call string. Render then rebuilds the text, copying unchanged subtrees
 * from the original expression by their Start and End offsets. Nothing runs until Scan has read an
 * Operator declaration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MK = MemberSymbol.MemberKind;

/// <summary>
/// Uses of overloaded operators become calls of the operator methods: with SomeType declaring
/// Operator +, "o + o" becomes "SomeType.op_add(o, o)" and "Not o" "SomeType.op_logical_not(o)".
/// </summary>
internal sealed partial class CodeModel
{
    /// <summary>
    /// The Python method name of a VB operator, the same as its def gets: the header conversion
    /// (OperatorDeclarations) is applied to a one- or two-parameter header of the operator.
    /// </summary>
    public static string OperatorMethodName(string vbOperator, bool isUnary)
    {
        // The header "Operator + (X, Y)" goes through the same name conversion a declaration gets.
        // If the result does not start with op_, the name falls back to "op_" plus the lowercased
        // operator, for example "op_mod" for Mod.
        string header = Keywords.Operator + " " + vbOperator + (isUnary ? "(X)" : "(X, Y)");
        OperatorDeclarations.ConvertOperatorName(ref header);
        string name = header.Substring(0, header.IndexOf('(')).Trim();
        return name.StartsWith("op_", StringComparison.Ordinal) ? name : "op_" + vbOperator.ToLowerInvariant();
    }

    /// <summary>
    /// Binding strength of the VB binary operators; higher binds tighter.
    /// </summary>
    private static readonly Dictionary<string, int> precedence = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
    {
        { "Xor", 1 }, { "Or", 2 }, { "OrElse", 2 }, { "||", 2 }, { "And", 3 }, { "AndAlso", 3 }, { "&&", 3 },
        { "=", 5 }, { "<>", 5 }, { "<", 5 }, { ">", 5 }, { "<=", 5 }, { ">=", 5 }, { "==", 5 }, { "!=", 5 }, { "Is", 5 }, { "IsNot", 5 }, { "Like", 5 },
        { "<<", 6 }, { ">>", 6 }, { "&", 7 }, { "+", 8 }, { "-", 8 }, { "Mod", 9 }, { "%", 9 }, { "\\", 10 }, { "*", 11 }, { "/", 11 }, { "^", 13 }
    };

    /// <summary>
    /// Not binds below comparisons and above And, so "Not a = b And c" parses as (Not (a = b)) And
    /// c. Unary minus and plus bind above * but below ^, so "-a ^ 2" is -(a ^ 2).
    /// </summary>
    private const int NotPrecedence = 4, UnaryPrecedence = 12;

    /// <summary>
    /// Start and End are offsets into the expression text, and End is exclusive.
    /// </summary>
    private sealed class Token
    {
        public string Text;
        public bool IsOperator;
        public int Start, End;
    }

    /// <summary>
    /// A leaf has Text and no Operator, and a unary node has only Left. Call holds the operator
    /// method call once one is found, Changed marks subtrees whose text must be rebuilt, and Type
    /// is the value's known type, or null.
    /// </summary>
    private sealed class Node
    {
        public string Operator;
        public Node Left, Right;
        public int Start, End;
        public string Text;
        public string Call;
        public bool Changed;
        public TypeSymbol Type;
    }

    /// <summary>
    /// The text after one of these heads is the expression to convert. A Then and what follows it
    /// are set aside and put back afterwards.
    /// </summary>
    private static readonly string[] regionKeywords = { "Return", "ElseIf", "If", "While", "Do While", "Do Until", "Loop While", "Loop Until" };

    /// <summary>
    /// Converts the operator uses of a statement: the value of an assignment, the condition of
    /// an If or loop header, a returned value, or the arguments of a call statement.
    /// </summary>
    internal void ConvertOperatorCalls(ref string line)
    {
        if (!operatorsDeclared)
            return;
        string trimmed = line.TrimStart();
        int start = line.Length - trimmed.Length;
        string keyword = regionKeywords.FirstOrDefault(k => ModelLexer.StartsWithWord(trimmed, k));
        if (keyword != null)
            start += keyword.Length;
        else
        {
            // Without a head, the expression starts after the assignment sign. op is the operator
            // of a compound assignment such as "+=", and "" for a plain "=".
            int equals = ModelLexer.AssignmentIndex(line, out string op);
            if (equals > -1)
                start = equals + op.Length + 1;
            // A compound assignment with an overloaded operator is written out: "c += a" is
            // "c = T.op_add(c, a)".
            string target = equals > 0 ? line.Substring(0, equals).Trim() : "";
            // When no overloaded operator applies, compound is null and only the right-hand side
            // is converted below.
            string compound = op.Length > 0 && target.Length > 0 ? ConvertExpression(target + " " + op + " " + ExpressionHelpers.Operand(line.Substring(start).Trim()), out _) : null;
            if (compound != null)
            {
                line = Indentation(line) + target + " = " + compound;
                return;
            }
        }
        string region = line.Substring(start);
        string tail = "";
        int then = IndexOfWord(region, "Then");
        if (then > -1)
        {
            tail = " " + region.Substring(then).Trim();
            region = region.Substring(0, then);
        }
        string converted = ConvertExpression(region.Trim(), out _);
        if (converted != null)
            line = line.Substring(0, start).TrimEnd() + (start > 0 && line.Substring(0, start).Trim().Length > 0 ? " " : Indentation(line)) + converted + tail;
    }

    /// <summary>
    /// Returns the expression with its overloaded operators converted, or null when nothing
    /// changed or the expression has a form this does not read. type receives its type if known.
    /// </summary>
    private string ConvertExpression(string expression, out TypeSymbol type)
    {
        type = null;
        List<Token> tokens = Tokenize(expression);
        if (tokens == null || tokens.Count == 0)
            return null;
        int position = 0;
        Node root = Parse(tokens, ref position, 0);
        // The tokens must form exactly one expression. Leftover tokens, such as an operator the
        // parser does not take, give null.
        if (root == null || position != tokens.Count)
            return null;
        Convert(root, expression);
        type = root.Type;
        return root.Changed ? Render(root, expression) : null;
    }

    private static List<Token> Tokenize(string s)
    {
        List<Token> tokens = new List<Token>();
        int i = 0;
        while ((i = ModelLexer.NextNonSpace(s, i)) > -1)
        {
            int start = i;
            char c = s[i];
            bool afterOperand = tokens.Count > 0 && !tokens[tokens.Count - 1].IsOperator;
            // Two-character operators are tried before single characters, so "<=" is not read as
            // "<" followed by "=".
            string symbol = new[] { "<=", ">=", "<>", "<<", ">>", "==", "!=", "&&", "||" }.FirstOrDefault(o => string.CompareOrdinal(s, i, o, 0, 2) == 0);
            if (symbol != null || "+-*/\\^&=<>!%".IndexOf(c) > -1)
            {
                // A '&' followed by H, O or B where an operand is expected starts a literal such
                // as &HFF and is read as an operand. After an operand, '&' is concatenation.
                if (c == '&' && i + 1 < s.Length && "HhOoBb".IndexOf(s[i + 1]) > -1 && !afterOperand)
                    symbol = null;
                else
                {
                    symbol = symbol ?? c.ToString();
                    tokens.Add(new Token { Text = symbol, IsOperator = true, Start = i, End = i + symbol.Length });
                    i += symbol.Length;
                    continue;
                }
            }
            if (ModelLexer.IsStart(c))
            {
                int wordEnd = i;
                while (wordEnd < s.Length && ModelLexer.IsPart(s[wordEnd]))
                    wordEnd++;
                string word = s.Substring(i, wordEnd - i);
                if (precedence.ContainsKey(word) || word.Equals("Not", StringComparison.OrdinalIgnoreCase))
                {
                    tokens.Add(new Token { Text = word, IsOperator = true, Start = i, End = wordEnd });
                    i = wordEnd;
                    continue;
                }
                // Lambdas, TypeOf, AddressOf, Then and query words make the expression one this
                // code does not read, so the result is null.
                if (new[] { "TypeOf", "AddressOf", "Sub", "Function", "Then", "From", "Select", "Where", "Into" }.Contains(word, StringComparer.OrdinalIgnoreCase))
                    return null;
                // New and the type that follows it are read as one operand, as in "New Point(1,
                // 2)".
                if (word.Equals("New", StringComparison.OrdinalIgnoreCase))
                    i = Math.Max(wordEnd, ModelLexer.NextNonSpace(s, wordEnd));
            }
            // Two operands in a row, as in a call without parentheses, do not form an expression
            // this code reads.
            if (afterOperand)
                return null;
            i = OperandEnd(s, i);
            if (i <= start)
                return null;
            tokens.Add(new Token { Text = s.Substring(start, i - start), Start = start, End = i });
        }
        return tokens;
    }

    /// <summary>
    /// The end of the operand at i: a literal, a parenthesized group or a name chain with its
    /// calls, as in "a.b(1).c" or "\"x\"c".
    /// </summary>
    private static int OperandEnd(string s, int i)
    {
        char c = s[i];
        // A string literal may end in c, so "x"c is one operand; '#' starts a date literal that
        // runs to the next '#'.
        if (c == '"' || c == '\'')
        {
            i = ModelLexer.SkipLiteral(s, i);
            return i < s.Length && (s[i] == 'c' || s[i] == 'C') ? i + 1 : i;
        }
        if (c == '#')
        {
            int close = s.IndexOf('#', i + 1);
            return close > -1 ? close + 1 : -1;
        }
        // A number keeps its letters and dots, so "1.5D" and "&HFF" are each one operand.
        if (char.IsDigit(c) || c == '.' || c == '&')
        {
            i++;
            while (i < s.Length && (ModelLexer.IsPart(s[i]) || s[i] == '.'))
                i++;
            return i;
        }
        // A name chain: each name or bracket group may be followed by '.' or by a '(' that comes
        // directly after it. "a.b(1).c" is one operand, while "a (1)" with a space stops after a.
        while (i < s.Length)
        {
            if (s[i] == '(' || s[i] == '[' || s[i] == '{')
            {
                int close = ModelLexer.MatchClose(s, i);
                if (close < 0)
                    return -1;
                i = close + 1;
            }
            else if (ModelLexer.IsStart(s[i]))
            {
                while (i < s.Length && ModelLexer.IsPart(s[i]))
                    i++;
            }
            else
                return -1;
            int next = ModelLexer.NextNonSpace(s, i);
            if (next > -1 && (s[next] == '.' || s[next] == '(') && !(s[next] == '(' && next > i))
                i = s[next] == '.' ? next + 1 : next;
            else
                return i;
        }
        return i;
    }

    /// <summary>
    /// Reads a prefix operator (Not, !, - or +) or an operand, then folds in binary operators at
    /// least as strong as minimum. The right side is parsed at strength + 1, so equal operators
    /// group left: "a - b - c" is (a - b) - c. ^ passes its own strength, so "a ^ b ^ c" is a ^ (b
    /// ^ c).
    /// </summary>
    private static Node Parse(List<Token> tokens, ref int position, int minimum)
    {
        Node left;
        if (position >= tokens.Count)
            return null;
        Token token = tokens[position];
        if (token.IsOperator)
        {
            bool isNot = token.Text.Equals("Not", StringComparison.OrdinalIgnoreCase) || token.Text == "!";
            if (!isNot && token.Text != "-" && token.Text != "+")
                return null;
            position++;
            Node operand = Parse(tokens, ref position, isNot ? NotPrecedence + 1 : UnaryPrecedence + 1);
            if (operand == null)
                return null;
            left = new Node { Operator = isNot ? "Not" : token.Text, Left = operand, Start = token.Start, End = operand.End };
        }
        else
        {
            position++;
            left = new Node { Text = token.Text, Start = token.Start, End = token.End };
        }
        while (position < tokens.Count && tokens[position].IsOperator && precedence.TryGetValue(tokens[position].Text, out int strength) && strength >= minimum)
        {
            string op = tokens[position].Text;
            position++;
            Node right = Parse(tokens, ref position, op == "^" ? strength : strength + 1);
            if (right == null)
                return null;
            left = new Node { Operator = op, Left = left, Right = right, Start = left.Start, End = right.End };
        }
        return left;
    }

    /// <summary>
    /// C-style spellings are mapped to the VB names used for member lookup, so "%" is looked up as
    /// Mod.
    /// </summary>
    private static string NormalizeOperator(string op)
    {
        switch (op)
        {
            case "==": return "=";
            case "!=": return "<>";
            case "%": return "Mod";
            default: return op;
        }
    }

    private void Convert(Node node, string expression)
    {
        if (node.Operator == null)
        {
            bool typeAccess = false;
            // A leaf that begins with a name or '(' gets its type from Resolve; when Resolve
            // reports typeAccess, the leaf gets no type.
            if (ModelLexer.IsStart(node.Text[0]) || node.Text[0] == '(')
                node.Type = Resolve(node.Text, out typeAccess);
            if (typeAccess)
                node.Type = null;
            ConvertGroups(node);
            return;
        }
        Convert(node.Left, expression);
        if (node.Right != null)
            Convert(node.Right, expression);
        node.Changed = node.Left.Changed || (node.Right != null && node.Right.Changed);
        string op = NormalizeOperator(node.Operator);
        int arity = node.Right == null ? 1 : 2;
        OperatorType symbol = OperatorParser.GetOperatorType(op, arity == 1);
        // Operand types are tried left then right, each only once. The first type with an operator
        // member named op, of the node's arity, whose owner also declares an operator of that
        // kind, supplies the call. The node then takes the operator's return type, so in "a + b +
        // c" the outer + can find an operator on the type the inner one returns.
        foreach (TypeSymbol type in new[] { node.Left.Type, node.Right?.Type }.Where(t => t != null).Distinct())
        {
            MemberSymbol member = FindMember(type, op, m => m.Kind == MK.Operator && m.Parameters.Count == arity && m.Owner.FindOperator(symbol) != null);
            if (member == null)
                continue;
            node.Call = member.Owner.PythonPath + "." + member.PythonName + "(" + Render(node.Left, expression) + (arity == 2 ? ", " + Render(node.Right, expression) : "") + ")";
            node.Type = FindType(member.TypeName);
            node.Changed = true;
            return;
        }
    }

    /// <summary>
    /// Converts the operands inside the argument lists and parentheses of an operand.
    /// </summary>
    private void ConvertGroups(Node node)
    {
        string text = node.Text;
        for (int i = 0; i < text.Length; i++)
        {
            // Literals are skipped, so parentheses inside strings are not read as groups.
            if (text[i] == '"' || text[i] == '\'')
                i = ModelLexer.SkipLiteral(text, i) - 1;
            else if (text[i] == '(')
            {
                int close = ModelLexer.MatchClose(text, i);
                if (close < 0)
                    return;
                // Each comma-separated argument is converted on its own. A converted argument
                // after the first gets one leading space.
                List<string> parts = ModelLexer.SplitTopLevel(text.Substring(i + 1, close - i - 1), ',');
                bool changed = false;
                for (int k = 0; k < parts.Count; k++)
                {
                    string converted = parts[k].Trim().Length > 0 ? ConvertExpression(parts[k].Trim(), out _) : null;
                    if (converted != null)
                    {
                        parts[k] = (k > 0 ? " " : "") + converted;
                        changed = true;
                    }
                }
                if (changed)
                {
                    string inner = string.Join(",", parts);
                    text = text.Substring(0, i + 1) + inner + text.Substring(close);
                    // close is moved to the end of the rewritten group, so the scan continues
                    // after the new text. Nested groups are handled by each argument's own
                    // conversion.
                    close = i + 1 + inner.Length;
                    node.Changed = true;
                }
                i = close;
            }
        }
        node.Text = text;
    }

    private static string Render(Node node, string expression)
    {
        if (node.Call != null)
            return node.Call;
        if (node.Operator == null)
            return node.Text;
        // An unchanged subtree is copied from the expression by its offsets, keeping its original
        // spacing.
        if (!node.Changed)
            return expression.Substring(node.Start, node.End - node.Start);
        // A unary word operator is followed by a space ("Not x"), while a symbol is not ("-x").
        // Changed binary nodes are rebuilt with single spaces around the operator.
        if (node.Right == null)
            return node.Operator + (ModelLexer.IsStart(node.Operator[0]) ? " " : "") + Render(node.Left, expression);
        return Render(node.Left, expression) + " " + node.Operator + " " + Render(node.Right, expression);
    }
}
