/*
 * Rewrites references to one declared field or variable inside a line of source during conversion.
 * The constructor parses the declared type into FieldType. When that type yields a delegate
 * mapping, it also builds a MethodMemberInfo so the field can be converted as something callable.
 * The public entry points pick a scope and pass to ConvertReferences or ConvertGlobalReference,
 * which confirm matches through ReferenceMatcher. Each confirmed match goes to ApplyReference for
 * qualifying, renaming and case correction, and delegate-style uses are handed to delegateTarget
 * after plain field matches. UpdateRenamedType swaps FieldType when the declared type name has
 * been renamed.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class FieldMemberInfo : MemberInfoBase
{
	/// <summary>
	/// Non-null only when the field's type maps to a delegate. It carries the call signature used
	/// to match and convert invocations of the field.
	/// </summary>
	private readonly MethodMemberInfo delegateTarget;
	public readonly bool IsReadOnly;
	public readonly bool IsWithEvents;

	public DataTypeInfo FieldType { get; private set; }
	public RenameKind Declaration { get; private set; }
	/// <summary>
	/// Replacement name for the field. ApplyReference treats a zero Length as "keep MemberName" and
	/// otherwise swaps the name text for this value.
	/// </summary>
	public string NewName { get; private set; }

	/// <summary>
	/// Passes identity and visibility flags to the base class, then builds FieldType from the list,
	/// type and variable text, with a TypeSignature built from the same list and type text.
	/// </summary>
	public FieldMemberInfo(string name, bool isShared, string containerName, string containerNamespace, bool isPublic, string listText, string typeName, string variableName, bool isModuleLevel, bool isReadOnly, bool isWithEvents, bool isConstant, bool isPrivate, bool isArray, string replacementName, RenameKind kind, int lineIndex)
		: base(name, isShared, isPrivate, isModuleLevel, isPublic, isConstant, containerName, containerNamespace, lineIndex)
	{
		IsReadOnly = isReadOnly;
		IsWithEvents = isWithEvents;
		Declaration = kind;
		NewName = replacementName;

		FieldType = new DataTypeInfo(listText, typeName, variableName, new TypeSignature(listText, typeName), isArray);

		// A delegate target is built only when FieldType reports component info, so delegateTarget
		// stays null otherwise and every delegate path below is skipped.
		DelegateTypeMapping componentInfo;
		if (FieldType.TryGetTypeMapping(out componentInfo))
		{
			// The delegate target reuses the field's name, container, array flag and replacement
			// name with RenameKind.None, and takes its parameter counts and parameter list from
			// the mapping.
			delegateTarget = new MethodMemberInfo(MemberName, containerName, containerNamespace, listText, typeName, variableName, false, isPublic, isConstant, false, componentInfo.IsInModule, false, false, false, false, false, false, false, componentInfo.ParameterCount, componentInfo.RequiredParameterCount, componentInfo.Parameters, false, replacementName, RenameKind.None, false, false, isArray);
		}
	}

	/// <summary>
	/// Hides the base Clone property and casts its result, so callers get a FieldMemberInfo
	/// directly; the cast throws if the base copy is of another runtime type.
	/// </summary>
	public new FieldMemberInfo Clone
	{
		get
		{
			return (FieldMemberInfo)base.Clone;
		}
	}

	/// <summary>
	/// Both resolve methods forward to FieldType with false as the final flag, so the field's
	/// declared type alone answers member and element lookups.
	/// </summary>
	public override bool ResolveMemberType(string name, bool ignoreCase, out string list, out string typeName, out string variableName)
	{
		return FieldType.ResolveMemberType(name, ignoreCase, out list, out typeName, out variableName, false);
	}

	public override bool ResolveElementType(string name, out string list, out string typeName, out string variableName)
	{
		return FieldType.ResolveElementType(name, out list, out typeName, out variableName, false);
	}

	/// <summary>
	/// Handles the single occurrence at position in global scope: a plain field match is applied
	/// and reported as true, otherwise a delegate invocation at the same position is tried. Only
	/// ApplyReference can set cancelled; the delegate path leaves it false.
	/// </summary>
	public bool ConvertGlobalReference(ref string line, ref int position, string scopeName, StringBuilder builder, List<string> lines, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, ConversionPass.SharedPassContext state)
	{
		cancelled = false;

		// An empty OwnerModuleName turns off this lookup entirely, and the method returns false without
		// touching line.
		if (OwnerModuleName.Length > 0)
		{
			string locationName;
			int startIndex, length;

			if (ReferenceMatcher.IsFieldReference(line, MemberName, position, Scope.Global, IsSharedMember, DeclaringClassName, DeclaringClassTypeParameters, DeclaringNamespace, out locationName, scopeName, out startIndex, out length, isStatement, CodeOrigin.UserCode, FieldType.IsIndexable))
			{
				// Returns true even when ApplyReference cancels, so callers must check cancelled
				// as well as the return value.
				ApplyReference(ref line, ref locationName, ref startIndex, ref position, ref length, state, out cancelled);

				return true;
			}
			else
			{
				if (delegateTarget != null)
				{
					if (ConvertDelegateInvocation(ref line, Scope.Global, scopeName, isStatement, builder, lines, ref lineIndex, lookup, ref position, state))
						return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Tries the MemberName + ".Invoke" form before the bare name, and the else-if means the bare
	/// name is tried only when the longer form does not match. Returns false if neither form
	/// matches or the delegate conversion declines.
	/// </summary>
	private bool ConvertDelegateInvocation(ref string line, Scope scope, string scopeName, bool isStatement, StringBuilder builder, List<string> lines, ref int lineIndex, Dictionary<string, int> lookup, ref int position, ConversionPass.SharedPassContext state)
	{
		if (delegateTarget != null)
		{
			int lineStart, lineEnd;
			string expression, variableName;

			// Invoke method.
			if (ReferenceMatcher.IsMemberReference(line, MemberName + ".Invoke", position, scope, IsSharedMember, DeclaringClassName, DeclaringClassTypeParameters, DeclaringNamespace, out expression, out variableName, scopeName, out lineStart, out lineEnd, delegateTarget.CallSignature, false, isStatement, CodeOrigin.UserCode, null, false, false))
			{
				// objectChanged and styleConverted only satisfy ConvertReference's signature;
				// their values are discarded here.
				bool objectChanged = false;

				if (delegateTarget.ConvertReference(ref line, ref lineStart, ref position, ref lineEnd, MemberName + ".Invoke", ref expression, variableName, builder, lines, ref lineIndex, lookup, true, out bool styleConverted, ref objectChanged, true, state))
				{
					return true;
				}
			}
			// Invoke method (no parentheses).
			else if (ReferenceMatcher.IsMemberReference(line, MemberName, position, scope, IsSharedMember, DeclaringClassName, DeclaringClassTypeParameters, DeclaringNamespace, out expression, out variableName, scopeName, out lineStart, out lineEnd, delegateTarget.CallSignature, false, isStatement, CodeOrigin.UserCode, null, false, false))
			{
				bool objectChanged = false;

				if (delegateTarget.ConvertReference(ref line, ref lineStart, ref position, ref lineEnd, MemberName, ref expression, variableName, builder, lines, ref lineIndex, lookup, true, out bool styleConverted, ref objectChanged, true, state))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The class-level and local wrappers differ only in the Scope value they pass to
	/// ConvertReferences.
	/// </summary>
	public void ConvertClassLevelReferences(ref string line, string scopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, ConversionPass.SharedPassContext state)
	{
		ConvertReferences(ref line, Scope.ClassLevel, builder, lines, firstLine, ref lineIndex, scopeName, isStatement, out cancelled, lookup, state);
	}

	/// <summary>
	/// Shared members are searched at class level with classScopeName, and module or global members
	/// at global scope with globalScopeName. Instance members that are neither are left untouched,
	/// with cancelled false.
	/// </summary>
	public void ConvertSharedOrGlobalReferences(ref string line, string classScopeName, string globalScopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, ConversionPass.SharedPassContext state)
	{
		cancelled = false;
		if (IsSharedMember)
		{
			ConvertReferences(ref line, Scope.ClassLevel, builder, lines, firstLine, ref lineIndex, classScopeName, isStatement, out cancelled, lookup, state);
			if (cancelled)
				return;
		}
		else if (IsInModule || IsGlobalMember)
		{
			ConvertReferences(ref line, Scope.Global, builder, lines, firstLine, ref lineIndex, globalScopeName, isStatement, out cancelled, lookup, state);
			if (cancelled)
				return;
		}
	}

	public void ConvertLocalReferences(ref string line, string scopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, ConversionPass.SharedPassContext state)
	{
		ConvertReferences(ref line, Scope.Local, builder, lines, firstLine, ref lineIndex, scopeName, isStatement, out cancelled, lookup, state);
	}

	/// <summary>
	/// Converts, left to right, every occurrence of MemberName outside string literals that
	/// ReferenceMatcher confirms as a field reference. Delegate-style references are converted
	/// afterwards in two name-based passes on delegateTarget.
	/// </summary>
	private void ConvertReferences(ref string line, Scope scope, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, string scopeName, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, ConversionPass.SharedPassContext state)
	{
		cancelled = false;

		int pos = -1;
		// Names that are unescaped keywords are matched without regard to case.
		bool ignoreCase = SourceCleanup.IsUnescapedKeyword(MemberName);

		// Each search restarts at pos + 1, and ApplyReference leaves pos at the name's start.
		// Example: a name at 0 becomes "this.x", pos becomes 5, and the next search starts at 6,
		// so the same name is not matched again.
		while ((pos = StringSearch.IndexOfOutsideLiterals(line, MemberName, pos + 1, false, ignoreCase)) > -1)
		{
			// The loop stops early once App.CancelConversion is set, leaving line with only the edits made so
			// far.
			if (App.CancelConversion)
				return;

			string locationName;
			int startIndex, length;

			if (ReferenceMatcher.IsFieldReference(line, MemberName, pos, scope, IsSharedMember, DeclaringClassName, DeclaringClassTypeParameters, DeclaringNamespace, out locationName, scopeName, out startIndex, out length, isStatement, CodeOrigin.UserCode, FieldType.IsIndexable))
			{
				ApplyReference(ref line, ref locationName, ref startIndex, ref pos, ref length, state, out cancelled);
				if (cancelled)
					return;

				// Runs only at class level, when locationName is still empty after ApplyReference
				// and the text at pos still equals MemberName. A rename by ApplyReference would
				// have changed that text.
				if (locationName.Length == 0 && scope == Scope.ClassLevel && MemberName != "this" && MemberName != "base" && pos < line.Length && StringSearch.IsMatchAt(line, pos, MemberName, false, false, false))
				{
					CodeModel.Instance.QualifyUnqualifiedReference(ref line, pos, scopeName, builder, lines, firstLine, ref lineIndex, isStatement, lookup, state);
				}
			}
		}

		if (delegateTarget != null)
		{
			bool objectChanged = false;

			// The ".Invoke" form runs first, for the same prefix reason as in ConvertGlobalReference.
			// objectChanged is shared between both passes.
			delegateTarget.ConvertReferencesByName(ref line, MemberName + ".Invoke", scope, scopeName, isStatement, builder, lines, firstLine, ref lineIndex, lookup, out cancelled, ref objectChanged, true, state, true);
			if (cancelled)
				return;

			delegateTarget.ConvertReferencesByName(ref line, MemberName, scope, scopeName, isStatement, builder, lines, firstLine, ref lineIndex, lookup, out cancelled, ref objectChanged, true, state, true);
		}
	}

	/// <summary>
	/// Rewrites one matched reference in place. It first prepends the declaring class to shared
	/// members used unqualified inside a method, then lets FieldType convert the value access.
	/// After that it fixes the name's letter case, renames it, and prepends "this." for unqualified
	/// instance class members. position keeps pointing at the name's start through every insertion.
	/// </summary>
	private void ApplyReference(ref string line, ref string qualifier, ref int startIndex, ref int position, ref int length, ConversionPass.SharedPassContext state, out bool cancelled)
	{
		if (qualifier.Length == 0 && state != null && state.InsideMethod && IsSharedMember && DeclaringClassName.Length > 0)
		{
			qualifier = DeclaringClassName;

			// Example: for a shared field Count in class Totals, "Count" becomes "Totals.Count";
			// position and length both grow by 7, so position is still at the name and length
			// covers the new prefix.
			string mainObjectReferenceToInsert = DeclaringClassName + ".";
			line = line.Insert(position, mainObjectReferenceToInsert);

			position += mainObjectReferenceToInsert.Length;
			length += mainObjectReferenceToInsert.Length;
		}

		int oldStartIndex = startIndex;

		// FieldType may rewrite the text before the name and move startIndex, so the change in
		// startIndex is added to position to keep it pointing at the name.
		FieldType.ConvertValueAccess(ref line, qualifier, false, ref startIndex, ref length, "", out cancelled, out bool skip);

		// On cancel or skip, the name keeps its original case and no rename or "this." insertion
		// happens.
		if (cancelled || skip)
			return;

		position += startIndex - oldStartIndex;

		// Correct the upper/lower case of the first letter if more appropriate
		if (position < line.Length && !StringSearch.IsMatchAt(line, position, MemberName, false, true, true) && StringSearch.IsMatchAt(line, position, MemberName, false, false, false))
		{
			line = StringSearch.ReplaceRange(line, position, MemberName.Length, MemberName);
		}

		// Renaming and the "this." prefix are skipped for the names this and base, and whenever
		// the text at position no longer reads MemberName.
		if (MemberName != "this" && MemberName != "base" && position < line.Length && StringSearch.IsMatchAt(line, position, MemberName, false, false, false))
		{
			// Remove original object reference. (If not replacing with another object reference.)
			string primaryObjectReferenceToInsert = "";
			if (NewName.Length > 0)
			{
				// Insert main object reference or remove original object reference.
				if (IsClassMember && qualifier.Length == 0 && !IsSharedMember && !IsConstantMember)
					primaryObjectReferenceToInsert = "this";

                // The replacement name takes the place of exactly MemberName.Length characters at
                // position. position then still points at the start of the new name, so "this."
                // goes in front of it.
                line = StringSearch.ReplaceRange(line, position, MemberName.Length, NewName);
			}
			// Insert main object reference.
			else if (IsClassMember && qualifier.Length == 0 && !IsSharedMember && !IsConstantMember)
				primaryObjectReferenceToInsert = "this";

			// Insert object reference.
			if (primaryObjectReferenceToInsert.Length > 0)
			{
				line = line.Insert(position, primaryObjectReferenceToInsert + ".");

				// Example: "x" at position 10 becomes "this.x", and position moves to 15, the
				// start of the name.
				position += (primaryObjectReferenceToInsert + ".").Length;
			}
		}
	}

	/// <summary>
	/// Rebuilds FieldType when its DeclaredTypeName equals one of names, parsing the declaration at
	/// the same index and normalising its type and variable parts.
	/// </summary>
	public void UpdateRenamedType(List<string> names, List<string> declarations)
	{
		// The lists are paired by index, so mismatched counts or a null list leave FieldType
		// unchanged.
		if (names != null && declarations != null && names.Count == declarations.Count)
		{
			for (int i = 0; i < names.Count; i++)
			{
				// Strings are compared with ==, so the match is exact and case-sensitive.
				if (FieldType.DeclaredTypeName == names[i])
				{
					string list, typeName, variableName;
					TypeNameParser.ParseTypeName(declarations[i], out list, out typeName, out variableName);
					TypeNames.Normalize(ref typeName, ref variableName);

					// Only the first matching name is used. The rebuilt DataTypeInfo is always non-array
					// and gets a default TypeSignature.
					FieldType = new DataTypeInfo(list, typeName, variableName, new TypeSignature(), false);

					break;
				}
			}
		} 
	}
}
