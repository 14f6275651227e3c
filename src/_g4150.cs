using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Represents one declared member and converts references to it in source lines, including the
/// owning-object prefix, letter case, replacement name and calls made through a delegate.
/// </summary>
internal class _g4150 : MemberInfoBase
{
	private readonly MethodMemberInfo delegateTarget;
	public readonly bool _g4152;
	public readonly bool _g4153;

	public _g4159 _g4124 { get; private set; }
	public RenameKind _g4125 { get; private set; }
	public string Copyright_LorriVik_g4126 { get; private set; }

	public _g4150(string name, bool isShared, string containerName, string containerNamespace, bool isPublic, string listText, string typeName, string variableName, bool isModuleLevel, bool isReadOnly, bool isWithEvents, bool isConstant, bool isPrivate, bool isArray, string replacementName, RenameKind kind, int lineIndex)
		: base(name, isShared, isPrivate, isModuleLevel, isPublic, isConstant, containerName, containerNamespace, lineIndex)
	{
		_g4152 = isReadOnly;
		_g4153 = isWithEvents;
		_g4125 = kind;
		Copyright_LorriVik_g4126 = replacementName;

		_g4124 = new _g4159(listText, typeName, variableName, new _g734(listText, typeName), isArray);

		// A delegate target is built only when _g4124 reports component info, so delegateTarget
		// stays null otherwise and every delegate path below is skipped.
		_g3978 componentInfo;
		if (_g4124.Copyright_LorriVik_g4186(out componentInfo))
		{
			delegateTarget = new MethodMemberInfo(_g652, containerName, containerNamespace, listText, typeName, variableName, false, isPublic, isConstant, false, componentInfo.Copyright_LorriVik_g401, false, false, false, false, false, false, false, componentInfo._g164, componentInfo._g165, componentInfo.Copyright_LorriVik_g166, false, replacementName, RenameKind.None, false, false, isArray);
		}
	}

	public new _g4150 _g738
	{
		get
		{
			return (_g4150)base._g738;
		}
	}

	public override bool Copyright_LorriVik_g771(string name, bool ignoreCase, out string list, out string typeName, out string variableName)
	{
		return _g4124.Copyright_LorriVik_g771(name, ignoreCase, out list, out typeName, out variableName, false);
	}

	public override bool _g823(string name, out string list, out string typeName, out string variableName)
	{
		return _g4124._g823(name, out list, out typeName, out variableName, false);
	}

	public bool _g4154(ref string line, ref int position, string scopeName, StringBuilder builder, List<string> lines, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, Copyright_LorriVik_g4031._g4033 state)
	{
		cancelled = false;

		// An empty _g744 turns off this lookup entirely, and the method returns false without
		// touching line.
		if (_g744.Length > 0)
		{
			string locationName;
			int startIndex, length;

			if (ReferenceMatcher.IsFieldReference(line, _g652, position, Scope.Global, _g167, Copyright_LorriVik_g821, _g822, _g820, out locationName, scopeName, out startIndex, out length, isStatement, CodeOrigin.UserCode, _g4124._g4182))
			{
				// A direct match wins, so the delegate forms are only tried when the member itself
				// is not found at position.
				ApplyReference(ref line, ref locationName, ref startIndex, ref position, ref length, state, out cancelled);

				return true;
			}
			else
			{
				if (delegateTarget != null)
				{
					// The form with ".Invoke" is matched before the bare name, because the bare
					// name is a prefix of it and would otherwise match first.
					if (ConvertDelegateInvocation(ref line, Scope.Global, scopeName, isStatement, builder, lines, ref lineIndex, lookup, ref position, state))
						return true;
				}
			}
		}

		return false;
	}

	private bool ConvertDelegateInvocation(ref string line, Scope scope, string scopeName, bool isStatement, StringBuilder builder, List<string> lines, ref int lineIndex, Dictionary<string, int> lookup, ref int position, Copyright_LorriVik_g4031._g4033 state)
	{
		if (delegateTarget != null)
		{
			int lineStart, lineEnd;
			string expression, variableName;

			// Invoke method.
			if (ReferenceMatcher.IsMemberReference(line, _g652 + ".Invoke", position, scope, _g167, Copyright_LorriVik_g821, _g822, _g820, out expression, out variableName, scopeName, out lineStart, out lineEnd, delegateTarget._g829, false, isStatement, CodeOrigin.UserCode, null, false, false))
			{
				bool objectChanged = false;

				if (delegateTarget.ConvertReference(ref line, ref lineStart, ref position, ref lineEnd, _g652 + ".Invoke", ref expression, variableName, builder, lines, ref lineIndex, lookup, true, out bool styleConverted, ref objectChanged, true, state))
				{
					return true;
				}
			}
			// Invoke method (no parentheses).
			else if (ReferenceMatcher.IsMemberReference(line, _g652, position, scope, _g167, Copyright_LorriVik_g821, _g822, _g820, out expression, out variableName, scopeName, out lineStart, out lineEnd, delegateTarget._g829, false, isStatement, CodeOrigin.UserCode, null, false, false))
			{
				bool objectChanged = false;

				if (delegateTarget.ConvertReference(ref line, ref lineStart, ref position, ref lineEnd, _g652, ref expression, variableName, builder, lines, ref lineIndex, lookup, true, out bool styleConverted, ref objectChanged, true, state))
				{
					return true;
				}
			}
		}

		return false;
	}

	public void Copyright_LorriVik_g4156(ref string line, string scopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, Copyright_LorriVik_g4031._g4033 state)
	{
		ConvertReferences(ref line, Scope.ClassLevel, builder, lines, firstLine, ref lineIndex, scopeName, isStatement, out cancelled, lookup, state);
	}

	public void _g4157(ref string line, string classScopeName, string globalScopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, Copyright_LorriVik_g4031._g4033 state)
	{
		cancelled = false;
		if (_g167)
		{
			ConvertReferences(ref line, Scope.ClassLevel, builder, lines, firstLine, ref lineIndex, classScopeName, isStatement, out cancelled, lookup, state);
			if (cancelled)
				return;
		}
		else if (_g818 || _g819)
		{
			ConvertReferences(ref line, Scope.Global, builder, lines, firstLine, ref lineIndex, globalScopeName, isStatement, out cancelled, lookup, state);
			if (cancelled)
				return;
		}
	}

	public void _g4158(ref string line, string scopeName, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, Copyright_LorriVik_g4031._g4033 state)
	{
		ConvertReferences(ref line, Scope.Local, builder, lines, firstLine, ref lineIndex, scopeName, isStatement, out cancelled, lookup, state);
	}

	private void ConvertReferences(ref string line, Scope scope, StringBuilder builder, List<string> lines, int firstLine, ref int lineIndex, string scopeName, bool isStatement, out bool cancelled, Dictionary<string, int> lookup, Copyright_LorriVik_g4031._g4033 state)
	{
		cancelled = false;

		// The search starts at -1 so that the first call looks from index 0. Each later search
		// begins one past the previous hit, so the loop always moves forward even when nothing is
		// rewritten.
		int pos = -1;
		bool ignoreCase = _g3342._g3358(_g652);

		while ((pos = StringSearch.IndexOfOutsideLiterals(line, _g652, pos + 1, false, ignoreCase)) > -1)
		{
			// The loop stops early once App._g64 is set, leaving line with only the edits made so
			// far.
			if (App.CancelConversion)
				return;

			string locationName;
			int startIndex, length;

			if (ReferenceMatcher.IsFieldReference(line, _g652, pos, scope, _g167, Copyright_LorriVik_g821, _g822, _g820, out locationName, scopeName, out startIndex, out length, isStatement, CodeOrigin.UserCode, _g4124._g4182))
			{
				// ApplyReference moves pos past any text it inserts. Without this, the next search
				// would find the same name again and insert a second prefix.
				ApplyReference(ref line, ref locationName, ref startIndex, ref pos, ref length, state, out cancelled);
				if (cancelled)
					return;

				// This is only done for unqualified class-level hits that still read as the
				// original name. "this" and "base" are excluded because they are already object
				// references.
				if (locationName.Length == 0 && scope == Scope.ClassLevel && _g652 != "this" && _g652 != "base" && pos < line.Length && StringSearch.IsMatchAt(line, pos, _g652, false, false, false))
				{
					CodeModel.Instance._g4210(ref line, pos, scopeName, builder, lines, firstLine, ref lineIndex, isStatement, lookup, state);
				}
			}
		}

		if (delegateTarget != null)
		{
			bool objectChanged = false;

			// The ".Invoke" form runs first, for the same prefix reason as in _g4154.
			// objectChanged is shared between both passes.
			delegateTarget._g4135(ref line, _g652 + ".Invoke", scope, scopeName, isStatement, builder, lines, firstLine, ref lineIndex, lookup, out cancelled, ref objectChanged, true, state, true);
			if (cancelled)
				return;

			delegateTarget._g4135(ref line, _g652, scope, scopeName, isStatement, builder, lines, firstLine, ref lineIndex, lookup, out cancelled, ref objectChanged, true, state, true);
		}
	}

	private void ApplyReference(ref string line, ref string qualifier, ref int startIndex, ref int position, ref int length, Copyright_LorriVik_g4031._g4033 state, out bool cancelled)
	{
		// The owner name is inserted only for a shared member with no qualifier, and only when
		// state asks for it. After "Owner." is inserted, position and length both grow by its
		// length so they still cover the name.
		if (qualifier.Length == 0 && state != null && state._g4048 && _g167 && Copyright_LorriVik_g821.Length > 0)
		{
			qualifier = Copyright_LorriVik_g821;

			string mainObjectReferenceToInsert = Copyright_LorriVik_g821 + ".";
			line = line.Insert(position, mainObjectReferenceToInsert);

			position += mainObjectReferenceToInsert.Length;
			length += mainObjectReferenceToInsert.Length;
		}

		int oldStartIndex = startIndex;

		// _g4124 may rewrite the text before the name and move startIndex, so the change in
		// startIndex is added to position to keep it pointing at the name.
		_g4124._g4195(ref line, qualifier, false, ref startIndex, ref length, "", out cancelled, out bool skip);

		if (cancelled || skip)
			return;

		position += startIndex - oldStartIndex;

		// Correct the upper/lower case of the first letter if more appropriate
		if (position < line.Length && !StringSearch.IsMatchAt(line, position, _g652, false, true, true) && StringSearch.IsMatchAt(line, position, _g652, false, false, false))
		{
			line = StringSearch.ReplaceRange(line, position, _g652.Length, _g652);
		}

		// The check is repeated because the steps above may have moved position, and the name must
		// still be at that spot before it is replaced or prefixed.
		if (_g652 != "this" && _g652 != "base" && position < line.Length && StringSearch.IsMatchAt(line, position, _g652, false, false, false))
		{
			// Remove original object reference. (If not replacing with another object reference.)
			string primaryObjectReferenceToInsert = "";
			if (Copyright_LorriVik_g4126.Length > 0)
			{
				// Insert main object reference or remove original object reference.
				if (_g845 && qualifier.Length == 0 && !_g167 && !_g843)
					primaryObjectReferenceToInsert = "this";

                // The replacement name takes the place of exactly _g652.Length characters at
                // position. position then still points at the start of the new name, so "this."
                // goes in front of it.
                line = StringSearch.ReplaceRange(line, position, _g652.Length, Copyright_LorriVik_g4126);
			}
			// Insert main object reference.
			else if (_g845 && qualifier.Length == 0 && !_g167 && !_g843)
				primaryObjectReferenceToInsert = "this";

			// Insert object reference.
			if (primaryObjectReferenceToInsert.Length > 0)
			{
				line = line.Insert(position, primaryObjectReferenceToInsert + ".");

				position += (primaryObjectReferenceToInsert + ".").Length;
			}
		}
	}

	public void _g4139(List<string> names, List<string> declarations)
	{
		// The lists are paired by index, so mismatched counts or a null list leave _g4124
		// unchanged.
		if (names != null && declarations != null && names.Count == declarations.Count)
		{
			for (int i = 0; i < names.Count; i++)
			{
				if (_g4124._g333 == names[i])
				{
					string list, typeName, variableName;
					TypeNameParser.ParseTypeName(declarations[i], out list, out typeName, out variableName);
					TypeNames.Normalize(ref typeName, ref variableName);

					// Only the first matching name is used. The rebuilt _g4159 is always non-array
					// and gets a default _g734.
					_g4124 = new _g4159(list, typeName, variableName, new _g734(), false);

					break;
				}
			}
		} 
	}
}
