/*
 * Holds what is known about one declared type: whether it is referenced, how many type parameters
 * it has and whether any carries a new() constraint, and a list of operators that is created only
 * when the first convertible operator is added. GetOperators hands that list out only for enum and
 * struct kinds.
 */
using System;
using System.Collections.Generic;
using static Tangible.Environment;

internal partial class ClassInfo : TypeInfoBase {
	#region Properties

	public bool IsReferenced { get; private set; } = false;

	public bool HasNewConstraint { get; private set; } = false;

	public int TypeParameterCount { get; private set; } = 0;

	private List<OperatorInfo> operators = null;

	#endregion

	public ClassInfo(string name, string containerName, TypeKind kind, List<string> baseTypes)
		: base(name, containerName, kind, baseTypes) {}

	#region Methods

	/// <summary>
	/// Declarations containing the word Keywords.Of are not counted. Any counted one whose text has
	/// Keywords.As followed by " new()" sets HasNewConstraint.
	/// </summary>
	public void AddTypeParameter(string declaration)
	{
		if (TextSearch.IndexOfWord(declaration, Keywords.Of, 0, false, true) == -1) {
			TypeParameterCount++;
			if (TextSearch.IndexOfWord(declaration, Keywords.As + " new()", 0, false, true) > -1) {
				HasNewConstraint = true;
			}
		}
	}

	public void MarkReferenced()
	{
		IsReferenced = true;
	}

	/// <summary>
	/// isValueType reports the kind check. The list can still be null for a value type with no
	/// operators added.
	/// </summary>
	public List<OperatorInfo> GetOperators(out bool isValueType)
	{
		if (Kind == TypeKind.Enum || Kind == TypeKind.DotNetStructType) {
			isValueType = true;
			return operators;
		}
		else {
			isValueType = false;
			return null;
		}
	}

	public OperatorInfo FindOperator(OperatorSymbol symbol)
	{
		if (operators != null) {
			foreach (OperatorInfo operatorInfo in operators) {
				if (operatorInfo.Symbol == symbol) {
					return operatorInfo;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Operators of type OpNotConverted are dropped. Explicit casts are stored by their target
	/// type, and all others by their operator type.
	/// </summary>
	public void AddOperator(string declaration)
	{
		OperatorType operatorType = OperatorParser.GetOperatorType(declaration);
		if (operatorType != OperatorType.OpNotConverted) {
			if (operators == null) {
				operators = new List<OperatorInfo>();
			}

			if (operatorType == OperatorType.OpExplicitCast) {
				bool isWidening;
				string targetType = AssignmentParser.GetCastTargetType(declaration, out isWidening);
				operators.Add(new OperatorInfo(targetType));
			}
			else {
				operators.Add(new OperatorInfo(operatorType));
			}
		}
	}

	#endregion
}
