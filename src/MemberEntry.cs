/*
 * Records one member of a type as the converter found it, with its parameter counts, access and
 * scope. The constructor derives HasParamArray, HasTypeInfo and, for methods and properties, a
 * MemberCallInfo from its arguments. Type information is built from the stored type text only when
 * TypeInfo is first read.
 */
using System.Collections.Generic;

internal class MemberEntry
{
    public readonly MemberEntryKind Kind;
    public readonly string Name;
    public readonly bool IsShared;
    public readonly string ClassName;
    public readonly bool IsExtension;
    public readonly int LineIndex;
    public readonly bool IsFunction;
    public readonly bool IsPrivate;
    public readonly bool HasTypeInfo;
    public readonly TypeSignature Scope;
    public readonly MemberCallInfo CallInfo;
    public readonly int ParameterCount;
    public readonly int RequiredParameterCount;
    public readonly List<MethodParameter> Parameters;
    public readonly bool HasParamArray;
    public readonly bool IsOverloaded;
    public readonly bool IsDefault;
    public readonly AccessLevel Accessibility;
    /// <summary>
    /// Null until TypeInfo is first read while HasTypeInfo is set.
    /// </summary>
    private DataTypeInfo typeInfo;
    private readonly string typeName;
    private readonly string typeArguments;
    private readonly string arraySuffix;
    private readonly bool isNullable;
    private bool typeInfoCreated;

    public MemberEntry(MemberEntryKind kind,
            string name, string typeName, bool isPrivate, bool isShared, string className, int lineIndex, bool isOverloaded, bool isDefault, string typeArguments, string arraySuffix,
            List<MethodParameter> parameters, int requiredParameterCount, TypeSignature scope, bool isFunction, bool isNullable, bool isExtension, AccessLevel accessibility)
    {
        Name = name;
        Kind = kind;
        IsPrivate = isPrivate;
        IsShared = isShared;
        ClassName = className;
        LineIndex = lineIndex;
        IsExtension = isExtension;
        Accessibility = accessibility;

        Parameters = parameters;
        // With a null list the counts stay 0 and HasParamArray stays false, and
        // requiredParameterCount is ignored. Only the last parameter can mark a param array.
        if(Parameters != null)
        {
            ParameterCount = Parameters.Count;
            RequiredParameterCount = requiredParameterCount;
            HasParamArray = ParameterCount > 0 && Parameters[ParameterCount - 1].IsParameterArray;
        }

        IsOverloaded = isOverloaded;
        IsDefault = isDefault;
        Scope = scope;

        // Other kinds leave CallInfo null.
        if(kind == MemberEntryKind.Methods)
            CallInfo = new MemberCallInfo(isFunction, false, false, (ParameterCount > 0), ParameterCount, RequiredParameterCount, HasParamArray, isShared);
        else if(kind == MemberEntryKind.Properties)
            CallInfo = new MemberCallInfo(false, false, true, false, 0, 0, false, isShared);
        
        IsFunction = isFunction;
        this.typeName = typeName;
        this.isNullable = isNullable;
        this.typeArguments = typeArguments;
        this.arraySuffix = arraySuffix;
        // Non-function members of other kinds get no type info, nor does any member whose type
        // name is empty.
        HasTypeInfo = isFunction || kind == MemberEntryKind.Fields || kind == MemberEntryKind.Properties;
        if(HasTypeInfo && this.typeName.Length == 0)
            HasTypeInfo = false;
    }

    public int ScopeLevel
    {
        get
        {
            return Scope.MentionedTypeParameterCount;
        }
    }

    public DataTypeInfo TypeInfo
    {
        get
        {
            // Built once and cached. When HasTypeInfo is false this returns null.
            if(HasTypeInfo && !typeInfoCreated && typeName.Length > 0)
            {
                typeInfo = new DataTypeInfo(typeName, typeArguments, arraySuffix, Scope, isNullable);
                typeInfoCreated = true;
            }
            return typeInfo;
        }
    }
}
