/*
 * Records one member (method, property, indexer or event) with its return type, parameters and
 * renaming data, and rewrites references to it inside a line of code passed by ref. The public
 * Convert* entry points ask ReferenceMatcher.IsMemberReference whether the name at a position
 * refers to this member, which also gives the qualifier and its bounds. They then call
 * ConvertReference, which applies the rewrites in order: shared qualification, parentheses,
 * arguments, accessor calls, indexing, casing, renaming and implicit "this." prefixes. Every
 * insertion shifts nameIndex and endIndex so later steps still point at the name. The
 * UpdateRenamed* methods swap type names after types are renamed elsewhere.
 */
using System;
using System.Text;
using System.Collections.Generic;
using static Tangible.Environment;

internal partial class MethodMemberInfo : MemberInfoBase
{

	#region Properties

	/// <summary>
	/// Stays null when the constructor gets an empty return type name. HasReturnType and the
	/// TryResolve* methods read it.
	/// </summary>
	public DataTypeInfo ReturnType { get; private set; } = null;
	/// <summary>
	/// Empty when omitSourceFile is set; otherwise the trimmed current file name at construction
	/// time.
	/// </summary>
	public readonly string SourceFileName;

	public MemberDeclaration Declaration { get; private set; } = default;

	public string NewName { get; private set; } = "";

	public bool IsExtensionMethod { get; private set; } = false;

	/// <summary>
	/// Set by MoveToClass to the class name held just before the move.
	/// </summary>
	public string PreviousClassName { get; private set; } = "";

	public readonly bool IsOverride;

	/// <summary>
	/// Both stay false unless the constructor got hasAccessors. When set, they make
	/// ConvertReference rewrite reads and writes into getter and setter calls.
	/// </summary>
	public readonly bool UseGetterMethod;
	public readonly bool UseSetterMethod;

	/// <summary>
	/// When set, ConvertAllReferences and ConvertGlobalReference do nothing, and ConvertReference
	/// keeps parentheses and accessor syntax untouched.
	/// </summary>
	private readonly bool IsExternal;
	private readonly bool IsConvertedToMethod;

	#endregion

	/// <summary>
	/// The base gets isShared, isConst and isInModule merged into one flag, so const and in-module
	/// members are handled there the same as shared ones.
	/// </summary>
	public MethodMemberInfo(string name, string className,
		string classTypeParameters, string returnTypeName, string returnTypeArguments, string returnArraySuffix, bool isExternal, bool isEvent,
		bool isProperty, bool hasAccessors, bool isModuleMember, bool isGlobal, bool isShared, bool isConst, bool isInModule,
		bool useGetterMethod, bool useSetterMethod, bool convertToMethod, int parameterCount, int requiredParameterCount, List<ParameterInfo> parameters,
		bool isIndexer, string newName, MemberDeclaration declaration, bool isOverride, bool omitSourceFile,
		bool returnTypeFlag)
		: base(name, isShared || isConst || isInModule, isEvent, isProperty, className, classTypeParameters, isModuleMember,
			isGlobal, hasAccessors, parameterCount, requiredParameterCount, parameters, isIndexer)
	{
		SourceFileName = omitSourceFile ? "" : App.CurrentFileName.Trim();

		IsOverride = isOverride;

		// Without accessors, the getter and setter flags keep their default false whatever was
		// passed.
		if (hasAccessors) {
			UseSetterMethod = useSetterMethod;
			UseGetterMethod = useGetterMethod;
		}

		IsExternal = isExternal;

		Declaration = declaration;
		NewName = newName;
		IsConvertedToMethod = convertToMethod;

		// The return type's signature is built from the same name and arguments as the
		// DataTypeInfo itself.
		if (returnTypeName.Length > 0) {
			ReturnType = new DataTypeInfo(returnTypeName, returnTypeArguments, returnArraySuffix, new TypeSignature(returnTypeName, returnTypeArguments), returnTypeFlag);
		}

	}

	#region DerivedProperties

	/// <summary>
	/// Reuses the base class copy and casts it back to this type.
	/// </summary>
	public new MethodMemberInfo Copy => (MethodMemberInfo)base.Copy;

	public override bool HasReturnType => ReturnType != null;

	/// <summary>
	/// Both resolvers hand the work to ReturnType and pass false as its final argument.
	/// </summary>
	public override bool TryResolveMember(string expression, bool exactMatch, out string typeName, out string typeArguments, out string arraySuffix)
	{
		return ReturnType.TryResolveMember(expression, exactMatch, out typeName, out typeArguments, out arraySuffix, false);
	}

	public override bool TryResolveElementType(string expression, out string typeName, out string typeArguments, out string arraySuffix)
	{
		return ReturnType.TryResolveElementType(expression, out typeName, out typeArguments, out arraySuffix, false);
	}

	#endregion

	#region Methods

	public void MarkAsExtensionMethod()
	{
		IsExtensionMethod = true;
	}

	/// <summary>
	/// The old class name is saved first, because it is overwritten next. The signature's
	/// containing type is marked known only if TypeRegistry already lists the new class.
	/// </summary>
	public void MoveToClass(string className, string containingType, string typeParameters)
	{
		PreviousClassName = ClassName;

		ClassName = className;
		ClassTypeParameters = TypeParameterHelper.ParseTypeParameters(typeParameters);
		Signature.SetContainingType(containingType);

		if (TypeRegistry.Instance.Contains(className)) {
			Signature.MarkContainingTypeKnown();
		}

	}

	/// <summary>
	/// Only non-event, non-external members with a module name are tried. Returns true when the
	/// reference was converted and either aborted or is not a delegate-typed property. A property
	/// whose return type is a delegate reports false even after its reference was rewritten.
	/// </summary>
	public bool ConvertGlobalReference(ref string code, ref int nameIndex, StringBuilder declarations, string scopeName,
		List<string> lines, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters, out bool abort,
		ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		if (!IsEvent && !IsExternal && ModuleName.Length > 0) {

			if (ReferenceMatcher.IsMemberReference(code, Name, nameIndex, Scope.Global, IsShared, ClassName, ClassTypeParameters, NamespaceName,
				out var qualifier, out var typeArguments, scopeName, out int qualifierStart, out int endIndex, Signature, ReturnType != null && ReturnType.IsDelegate, ignoreCase,
				CodeOrigin.UserCode, Parameters, TypeParameters, IsExtensionMethod)) {

				if (ConvertReference(ref code, ref qualifierStart, ref nameIndex, ref endIndex, Name, ref qualifier, typeArguments, declarations,
					lines, ref lineIndex, tempCounters, false, out abort, ref changed, inLoop, pass)) {

					if (abort) {
						return true;
					}

					if (!IsProperty || !ReturnType.IsDelegate) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Rewrites every use of Name in the code at class-level scope under the given scope name.
	/// </summary>
	public void ConvertClassLevelReferences(ref string code, StringBuilder declarations,
		string scopeName, List<string> lines, int startLine, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters,
		out bool abort, ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		ConvertAllReferences(ref code, Name, Scope.ClassLevel, scopeName, ignoreCase, declarations, lines, startLine, ref lineIndex, tempCounters,
			out abort, ref changed, inLoop, pass);

	}

	/// <summary>
	/// Events are skipped. Shared members are matched at class level against classScopeName, and
	/// module or global members are matched globally against globalScopeName. Any other member
	/// leaves the code untouched with abort false.
	/// </summary>
	public void ConvertReferences(ref string code, StringBuilder declarations,
		string classScopeName, string globalScopeName, List<string> lines, int startLine, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters,
		out bool abort, ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		if (IsEvent) {
			return;
		}

		if (IsShared) {
			ConvertAllReferences(ref code, Name, Scope.ClassLevel, classScopeName, ignoreCase, declarations, lines, startLine, ref lineIndex, tempCounters, out abort, ref changed, inLoop, pass);
		}
		else if (IsModuleMember || IsGlobal) {
			ConvertAllReferences(ref code, Name, Scope.Global, globalScopeName, ignoreCase, declarations, lines, startLine, ref lineIndex, tempCounters, out abort, ref changed, inLoop, pass);
		}

	}

	/// <summary>
	/// Matches the keyword "this" at nameIndex as a reference to this member. nameIndex is taken by
	/// value, so the caller's position is not moved.
	/// </summary>
	public bool ConvertThisReference(ref string code, int nameIndex, StringBuilder declarations, string scopeName,
		List<string> lines, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters, out bool abort,
		ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		if (ReferenceMatcher.IsMemberReference(code, "this", nameIndex, Scope.ClassLevel, IsShared, ClassName, ClassTypeParameters, NamespaceName,
			out var qualifier, out var typeArguments, scopeName, out int qualifierStart, out int endIndex, Signature, false, ignoreCase, CodeOrigin.UserCode, Parameters, TypeParameters, IsExtensionMethod))
        {

			if (ConvertReference(ref code, ref qualifierStart, ref nameIndex, ref endIndex, "this", ref qualifier, typeArguments, declarations,
				lines, ref lineIndex, tempCounters, false, out abort, ref changed, inLoop, pass)) {

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only acts when this member belongs to className. The extension-method flag is passed as
	/// false for base references.
	/// </summary>
	public bool ConvertBaseReference(ref string code, ref int nameIndex, StringBuilder declarations, string className, string scopeName,
		List<string> lines, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters,
		out bool abort, ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		if (ClassName == className && ReferenceMatcher.IsMemberReference(code, "base", nameIndex, Scope.ClassLevel, IsShared, ClassName, ClassTypeParameters, NamespaceName,
			out var qualifier, out var typeArguments, scopeName, out int qualifierStart, out int endIndex, Signature, false, ignoreCase, CodeOrigin.UserCode, Parameters, TypeParameters, false))
        {

			if (ConvertReference(ref code, ref qualifierStart, ref nameIndex, ref endIndex, "base", ref qualifier, typeArguments, declarations,
				lines, ref lineIndex, tempCounters, false, out abort, ref changed, inLoop, pass)) {

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The name is searched from startIndex, and that position is what gets matched and converted.
	/// Only events with a module name are handled.
	/// </summary>
	public bool ConvertEventReference(ref string code, string name, int startIndex, StringBuilder declarations, string scopeName,
		List<string> lines, ref int lineIndex, bool ignoreCase, Dictionary<string, int> tempCounters,
		out bool abort, ref bool changed, bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		if (IsEvent && ModuleName.Length > 0) {
			int nameIndex = TextSearch.IndexOfWord(code, name, startIndex, false, true);

			if (ReferenceMatcher.IsMemberReference(code, name, nameIndex, Scope.ClassLevel, IsShared, ClassName, ClassTypeParameters, NamespaceName,
				out var qualifier, out var typeArguments, scopeName, out int qualifierStart, out int endIndex, Signature, false, ignoreCase, CodeOrigin.UserCode, Parameters, TypeParameters, IsExtensionMethod))
            {

				if (ConvertReference(ref code, ref qualifierStart, ref nameIndex, ref endIndex, name, ref qualifier, typeArguments, declarations, lines, ref lineIndex, tempCounters, false, out abort, ref changed,
					inLoop, pass)) {

					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Searches resume at index + 1, and ConvertReference moves index by ref. For example, with
	/// shared qualification of class Bar on "Foo(x)", "Bar." is inserted at 0, index becomes 4 and
	/// the next search starts at 5, past the prefix. Matching is exact-case only when NameRules
	/// requires it.
	/// </summary>
	public void ConvertAllReferences(ref string code, string name, Scope scope, string scopeName,
		bool ignoreCase, StringBuilder declarations, List<string> lines, int startLine, ref int lineIndex, Dictionary<string, int> tempCounters, out bool abort,
		ref bool changed, bool inLoop, ConversionPass.Context pass, bool invokeDelegate = false)
	{

		abort = false;

		if (IsExternal) {
			return;
		}

		int index = -1;

		bool exactCase = NameRules.RequiresExactCase(name);

		while ((index = TextSearch.IndexOfWord(code, name, index + 1, false, exactCase)) > -1) {

			// Cancellation is checked once per occurrence, leaving the code as converted so far.
			if (App.IsCancelled) {
				return;
			}

			if (ReferenceMatcher.IsMemberReference(code, name, index, scope, IsShared, ClassName, ClassTypeParameters, NamespaceName,
				out var qualifier, out var typeArguments, scopeName, out int qualifierStart, out int endIndex, Signature, ReturnType != null && ReturnType.IsDelegate, ignoreCase, CodeOrigin.UserCode, Parameters, TypeParameters, IsExtensionMethod)) {

				ConvertReference(ref code, ref qualifierStart, ref index, ref endIndex, name, ref qualifier, typeArguments, declarations,
					lines, ref lineIndex, tempCounters, invokeDelegate, out abort, ref changed, inLoop, pass);

				if (abort) {
					return;
				}

				// An unqualified class-level reference that still reads as name at index is passed
				// on to ImplicitMemberConverter. A reference that was renamed or prefixed is not.
				if (qualifier.Length == 0 && scope == Scope.ClassLevel && index < code.Length && TextSearch.IsWordAt(code, index, name, false, false, false)) {
					ImplicitMemberConverter.Instance.ConvertUnqualifiedReference(ref code, index, scopeName, declarations, lines, startLine, ref lineIndex, ignoreCase, tempCounters, pass);
				}

			}
		}

	}

	/// <summary>
	/// Returns false only when the argument list cannot be found, argument conversion fails or
	/// yields nothing, or the name cannot be found again after a restart; otherwise true. The ref
	/// positions are kept in step with every edit, so the steps below depend on running in this
	/// order.
	/// </summary>
	public bool ConvertReference(ref string code, ref int qualifierStart, ref int nameIndex, ref int endIndex,
		string name, ref string qualifier, string typeArguments, StringBuilder declarations, List<string> lines,
		ref int lineIndex, Dictionary<string, int> tempCounters, bool invokeDelegate, out bool abort, ref bool changed,
		bool inLoop, ConversionPass.Context pass)
	{

		abort = false;

		// Shared members get their class name as qualifier when the pass asks for it. For example,
		// "Count" at 10 in class Stats becomes "Stats.Count" with nameIndex 16 and endIndex moved
		// by 6.
		if (pass != null && pass.QualifySharedMembers && IsShared && ClassName.Length > 0) {

			if (qualifier.Length == 0) {
				qualifier = ClassName;
				string prefix = ClassName + ".";
				code = code.Insert(nameIndex, prefix);
				nameIndex += prefix.Length;
				endIndex += prefix.Length;
			}
			else if (qualifier == "this" || qualifier == "base") {
				string newQualifier = ClassName;
				code = StringHelper.ReplaceAt(code, qualifierStart, qualifier.Length, newQualifier);
				nameIndex += newQualifier.Length - qualifier.Length;
				endIndex += newQualifier.Length - qualifier.Length;
				qualifier = newQualifier;
			}
		}

		// Non-external properties not turned into methods lose their parentheses. Otherwise a
		// non-event member with no required parameters gets "()" added, and endIndex grows by 2
		// for the two characters.
		if (IsProperty && !IsConvertedToMethod && !IsExternal) {
			CallSyntax.RemoveParentheses(ref code, name, nameIndex, ref endIndex);
		}

		else if (!IsEvent && RequiredParameterCount == 0) {
			CallSyntax.AddParentheses(ref code, out bool parenthesesAdded, name, nameIndex, ReturnType != null && (ReturnType.IsArray ||
				ReturnType.IsCollection), IsIndexer, ParameterCount > 0 && RequiredParameterCount == 0);
			if (parenthesesAdded) {
				endIndex += 2;
			}
		}

		// Named-argument conversion can change the code's length, so endIndex moves by the
		// difference measured around it.
		if (ParameterCount > 0) {
			int lengthBefore = code.Length;
			if (ArgumentConverter.ConvertNamedArguments(ref code, out string namedArgumentText, false, nameIndex, nameIndex + name.Length + 1)) {
				endIndex += code.Length - lengthBefore;
			}

			// A property turned into a method with only optional parameters still needs empty
			// parentheses to become a call.
			if (IsConvertedToMethod && RequiredParameterCount == 0) {
				CallSyntax.AddParentheses(ref code, out bool emptyParenthesesAdded, name, nameIndex, ReturnType != null &&
					(ReturnType.IsArray || ReturnType.IsCollection), true, true);
				if (emptyParenthesesAdded) {
					endIndex += 2;
				}
			}

			// With no argument list or no matching close bracket, the reference is left as is and
			// false is returned.
			int openIndex = ExpressionParser.FindArgumentListStart(code, nameIndex, name, out string argumentPrefix);

			if (openIndex == -1) {
				return false;
			}

			int closeIndex = Brackets.FindClosing(code, openIndex);

			if (closeIndex == -1) {
				return false;
			}

			string arguments = Brackets.Between(code, openIndex, closeIndex);

			if (arguments.Length > 0) {
				// How many uses of the name come before this one, so that it is found again after a restart.
				int occurrence = 0;
				for (int at = TextSearch.IndexOfWord(code, name, 0, false, false); at > -1 && at < nameIndex; at = TextSearch.IndexOfWord(code, name, at + 1, false, false))
					occurrence++;
				string convertedArguments = ConvertArguments(ref code, arguments, Signature.HasParamArray, declarations, lines, ref lineIndex, tempCounters, qualifier, typeArguments, out bool failed, out bool restarted, out bool reparse,
					ref changed, ref pass.TemporaryNames, inLoop);

				// A restart invalidates the pass's statements, so they are reset, the restart is
				// counted, and any pending block is flushed and reset.
				if (restarted) {
					pass.Statements.Reset();
					pass.RestartCount++;
					if (pass.HasPendingBlock) {
						pass.PendingBlock.Flush(true);
						pass.PendingBlock.Reset(true);
					}
				}

				if (convertedArguments.Length == 0 || failed) {
					return false;
				}

				// After a restart or reparse the earlier positions are stale, so the name and
				// argument list are found again from the start of the code, past its earlier uses.
				if (restarted || reparse) {
					nameIndex = TextSearch.IndexOfWord(code, name, 0, false, false);
					for (; occurrence > 0 && nameIndex > -1; occurrence--)
						nameIndex = TextSearch.IndexOfWord(code, name, nameIndex + 1, false, false);
					if (nameIndex == -1) {
						return false;
					}
					openIndex = ExpressionParser.FindArgumentListStart(code, nameIndex, name, out argumentPrefix);
					endIndex = Brackets.FindClosing(code, openIndex) + 1;
				}

				// Only the text between the brackets is replaced. For example, "a" becoming "a, 0"
				// moves endIndex by 3.
				code = StringHelper.ReplaceAt(code, openIndex + 1, arguments.Length, convertedArguments);
				endIndex += convertedArguments.Length - arguments.Length;
			}

			// For a property turned into a method, an assignment to it becomes a setter call when
			// setters are used. Otherwise a read becomes a getter call, unless the name already
			// begins with Keywords.GetterPrefix. The local name is updated so the later checks
			// look for the new name.
			if (IsConvertedToMethod) {
				if (AssignmentParser.TryGetAssignment(code, name, nameIndex, out string assignedValue, out string assignmentTarget)) {
					if (UseSetterMethod) {
						string setterName = AccessorNaming.GetSetterName(name);

						PropertyAccessorConverter.ConvertToSetterCall(ref code, name, nameIndex, assignmentTarget, assignedValue, setterName);

						openIndex += setterName.Length - name.Length;
						endIndex += setterName.Length - name.Length;
						name = setterName;
					}
				}

				else if (UseGetterMethod && !TextSearch.IsWordAt(name, 0, Keywords.GetterPrefix, false, false, true)) {
					string getterName = AccessorNaming.GetGetterName(name);
					code = StringHelper.ReplaceAt(code, nameIndex, name.Length, getterName);
					openIndex += getterName.Length - name.Length;
					endIndex += getterName.Length - name.Length;
					name = getterName;
				}
			}

			// An indexer with no explicit type arguments gets them inferred from its arguments and
			// parameters.
			if (IsIndexer && typeArguments.Length == 0 && arguments.Length > 0) {
				typeArguments = TypeParameterHelper.InferTypeArguments(arguments, Parameters);
			}
		}

		// Indexers and getter properties that still read as name at nameIndex are offered to
		// ReturnType.ConvertIndexing. If it aborts or handles the reference, conversion ends
		// there. Otherwise nameIndex follows any move of qualifierStart, and it stops if the name
		// is no longer there.
		if (IsIndexer || (IsProperty && UseGetterMethod)) {

			if (nameIndex < code.Length && TextSearch.IsWordAt(code, nameIndex, name, false, false, false)) {

				int previousQualifierStart = qualifierStart;

				ReturnType.ConvertIndexing(ref code, qualifier, IsIndexer || IsConvertedToMethod, ref qualifierStart, ref endIndex,
					typeArguments, out abort, out bool handled);

				if (abort || handled) {
					return true;
				}

				nameIndex += (qualifierStart - previousQualifierStart);

				if (nameIndex < code.Length && !TextSearch.IsWordAt(code, nameIndex, name, false, false, false)) {
					return true;
				}
			}
		}

		// When the text at nameIndex passes the second word check but not the first, it is
		// overwritten with name. The length is the same, so no positions move.
		if (nameIndex < code.Length && !TextSearch.IsWordAt(code, nameIndex, name, false, true, true) && TextSearch.IsWordAt(code, nameIndex, name, false, false, false)) {
			code = StringHelper.ReplaceAt(code, nameIndex, name.Length, name);
		}

		// Plain properties named Item and those whose return type is indexed are left out of
		// accessor handling.
		if (IsProperty && !IsExternal && nameIndex < code.Length && TextSearch.IsWordAt(code, nameIndex, name, false, false, false) && !TextSearch.EqualsIgnoreCase(name, "Item")
			&& !ReturnType.IsIndexedType) {

			// An unqualified instance property turned into a method is prefixed with "this.",
			// moving both positions by 5.
			if (IsConvertedToMethod) {
				if (!IsShared && qualifier.Length == 0) {
					qualifier = "this";
					string thisPrefix = "this.";

					code = code.Insert(nameIndex, thisPrefix);
					nameIndex += thisPrefix.Length;
					endIndex += thisPrefix.Length;
				}
			}
			else if (!ReturnType.IsReadOnly || AssignmentDetector.IsAssignmentTarget(code, name, nameIndex)) {

				string getterName;

				if (UseGetterMethod) {
					getterName = AccessorNaming.GetGetterName(name);
				}
				else {
					getterName = "";
				}

				string setterName;

				if (UseSetterMethod) {
					setterName = AccessorNaming.GetSetterName(name);
				}
				else {
					setterName = "";
				}

				PropertyAccessorConverter.ConvertToAccessorCalls(ref code, name, setterName, getterName, nameIndex);

				// "this." is added only if an accessor call name now sits at nameIndex.
				if (!IsShared && qualifier.Length == 0) {
					if (UseGetterMethod && nameIndex < code.Length && TextSearch.IsWordAt(code, nameIndex, getterName, false, false, false) ||
						UseSetterMethod && nameIndex < code.Length && TextSearch.IsWordAt(code, nameIndex, setterName, false, false, false)) {

						qualifier = "this";
						string thisPrefix = "this.";

						code = code.Insert(nameIndex, thisPrefix);
						nameIndex += thisPrefix.Length;
						endIndex += thisPrefix.Length;
					}
				}
			}
		}

		// A name already ending in ".Invoke" has that suffix lowercased in place, found by a
		// case-insensitive search from nameIndex. Any other name gets ".invoke" appended right
		// after it.
		if (invokeDelegate) {
			if (StringHelper.EndsWith(name, ".Invoke")) {
				int invokeIndex = StringHelper.IndexOfIgnoreCase(code, ".Invoke", nameIndex);
				code = StringHelper.ReplaceAt(code, invokeIndex, ".Invoke".Length, ".invoke");
			}
			else {
				code = code.Insert(nameIndex + name.Length, ".invoke");
			}
		}

		// Plain methods still named as written are renamed to NewName if one is set. Unqualified
		// instance calls that do not invoke a delegate are prefixed with "this.", for example
		// "Run()" with NewName "run" becomes "this.run()".
		if (!IsEvent && !IsProperty && nameIndex < code.Length && TextSearch.IsWordAt(code, nameIndex, name, false, false, false)) {
			string implicitQualifier = "";
			if (NewName.Length > 0) {
				if (qualifier.Length == 0 && !IsShared && !invokeDelegate) {
					implicitQualifier = "this";
				}

				code = StringHelper.ReplaceAt(code, nameIndex, name.Length, NewName);
			}
			else if (qualifier.Length == 0 && !IsShared && !invokeDelegate) {
				implicitQualifier = "this";
			}

			if (implicitQualifier.Length > 0) {
				code = code.Insert(nameIndex, implicitQualifier + ".");
				nameIndex += (implicitQualifier + ".").Length;
			}
		}

		return true;
	}

	/// <summary>
	/// Named arguments are expanded into position, the text is split on top-level commas and
	/// missing optional arguments are filled in. Each argument is then converted and the results
	/// are joined with ", ". An empty string with failed set means the expansion or filling failed.
	/// </summary>
	private string ConvertArguments(ref string code, string argumentText, bool hasParamArray, StringBuilder declarations,
		List<string> lines, ref int lineIndex, Dictionary<string, int> tempCounters, string qualifier, string typeArguments, out bool failed, out bool restarted,
		out bool reparse, ref bool changed, ref List<string> temporaryNames, bool inLoop)
	{

		restarted = false;
		reparse = false;

		OptionalArguments.ExpandNamedArguments(ref argumentText, ParameterCount, Parameters, out var argumentPositions, out failed);

		if (failed) {
			return "";
		}

		string[] arguments = TextSearch.SplitTopLevel(argumentText, ',', false);

		if (ParameterCount > RequiredParameterCount) {

			bool filled = false;

			OptionalArguments.FillMissing(Parameters, arguments, ref filled, out failed);

			if (failed) {
				return "";
			}
		}

		string result = "";

		for (int i = 0; i < arguments.Length; i++) {

			if (i > 0) {
				result += ", ";
			}

			arguments[i] = arguments[i].Trim();

			// Arguments at or after RequiredParameterCount belong to the param array and are
			// coerced to its element type. For example, with one required parameter, "a, b, c"
			// sends b and c there. Only a single trailing argument in that slot that splits as a
			// type with an array suffix is treated as the array itself.
			if (hasParamArray) {

				bool isArrayArgument = false;

				if (i == RequiredParameterCount && i == arguments.Length - 1 &&
					TypeSyntax.TrySplit(arguments[i], out string elementTypeName, out string elementTypeArguments, out string elementArraySuffix, false, false) && elementArraySuffix.Length > 0) {
					isArrayArgument = true;
				}

				if (i >= RequiredParameterCount) {

					if (!isArrayArgument) {
						TypeDescriptor elementType = new TypeDescriptor(Parameters[RequiredParameterCount].TypeName, Parameters[RequiredParameterCount].TypeArguments, "");
						elementType.CoerceExpression(ref arguments[i], typeArguments, true, false);
					}

					// The def takes the param array as "*name", so an array passed for it is spread.
					result += (isArrayArgument ? "*" : "") + arguments[i];

					continue;
				}
			}

			// The argument is kept as written before coercion, because by-ref conversion needs its
			// original form.
			string originalArgument = arguments[i];

			TypeDescriptor parameterType = Parameters[i].ResolveType(qualifier, typeArguments, out bool resolvedFromContext);
			// ByRef and Out arguments are not coerced, since they must stay as assignable
			// expressions.
			if (parameterType != null && !Parameters[i].IsByRef && !Parameters[i].IsOut) {
				parameterType.CoerceExpression(ref arguments[i], typeArguments, true, false);
			}

			if (Parameters[i].IsByRef || Parameters[i].IsOut) {

				// Arguments already beginning with "temp_ref_" are left as they are. Others are
				// rewritten by ArgumentConverter using the statement context, which can set
				// restarted or reparse and add temporary names.
				if (!StringHelper.StartsWith(arguments[i], "temp_ref_")) {

					StatementContext statement = ExpressionParser.GetStatementContext(code, inLoop);

					string convertedArgument = arguments[i];

					parameterType.GetParts(out string parameterTypeName, out string parameterTypeArguments, out string parameterArraySuffix);

					ArgumentConverter.ConvertByRefArgument(ref convertedArgument, originalArgument, parameterTypeName + parameterTypeArguments + parameterArraySuffix, ref code, declarations,
						lines, ref lineIndex, tempCounters, ref restarted, ref reparse, ref changed, ref temporaryNames, statement);

					arguments[i] = convertedArgument;
				}
			}

			result += arguments[i];
		}

		return result;
	}

	/// <summary>
	/// Nothing happens for an empty parameter list or when the two name lists differ in length.
	/// Names are paired by index.
	/// </summary>
	public void UpdateRenamedParameterTypes(List<string> oldNames, List<string> newNames)
	{
		if (Parameters == null || Parameters.Count == 0) {
			return;
		}

		// Update any method pointer data types that have been renamed:

		if (oldNames != null && newNames != null && oldNames.Count == newNames.Count) {

			// Since it's possible to delegate rename multiple items to the same new name, the creation of multiple copies
			// of the same delegate object has to be avoided here:

			List<ParameterInfo> updatedParameters = new List<ParameterInfo>();

			for (int i = 0; i < Parameters.Count; i++) {

				// Each parameter is copied, and only the copy is retyped. The first matching old
				// name wins, and the whole list is replaced at the end.
				ParameterInfo parameter = Parameters[i].Copy;
				updatedParameters.Add(parameter);

				for (int j = 0; j < oldNames.Count; j++) {

					// The match uses the type name only, so type arguments and array suffix on the
					// old parameter are ignored.
					if (Parameters[i].TypeName == oldNames[j]) {

						ExpressionParser.SplitTypeName(newNames[j], out string typeName, out string typeArguments, out string arraySuffix);

						string normalizedTypeArguments;
						if (typeArguments.Length > 0) {
							normalizedTypeArguments = TypeParameterHelper.NormalizeTypeArguments(typeArguments);
						}
						else {
							normalizedTypeArguments = "";
						}

						// Type arguments are normalized only when present, and the array suffix is
						// normalized in every case.
						string normalizedArraySuffix = ExpressionParser.NormalizeArraySuffix(arraySuffix);

						parameter.ChangeType(typeName, normalizedTypeArguments, normalizedArraySuffix);

						break;
					}
				}
			}

			Parameters = updatedParameters;
		}
	}

	public void UpdateRenamedReturnType(List<string> oldNames, List<string> newNames)
	{
		// Names are paired by index, and only the first old name equal to the return type name is
		// applied.
		if (oldNames != null && newNames != null && oldNames.Count == newNames.Count) {

			for (int i = 0; i < oldNames.Count; i++) {

				// A member with no return type has nothing to rename. A renamed return type gets an
				// empty signature and the flag false.
				if (ReturnType?.TypeName == oldNames[i]) {

					ExpressionParser.SplitTypeName(newNames[i], out string typeName, out string typeArguments, out string arraySuffix);

					TypeNames.Normalize(ref typeArguments, ref arraySuffix);

					// The rebuilt return type keeps the new name's split parts.
					ReturnType = new DataTypeInfo(typeName, typeArguments, arraySuffix, new TypeSignature(), false);

					break;
				}
			}
		}
	}

	#endregion

}
