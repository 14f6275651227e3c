/*
 * Classifies a declared type name into a set of flags and nested descriptors, then uses them to
 * rewrite each use of a variable of that type within a source line. The constructor looks the name
 * up in the built-in tables, the code model and the library mapping. From these it sets the
 * value-kind, enum, string, object, collection-family, delegate-mapping and indexer flags. It also
 * builds child descriptors for the array's non-array form, a generic collection's element type and
 * a non-generic indexer's value type. ConvertValueAccess starts at the token and walks these
 * children through GetIndexedType, one index expression at a time, changing the line and the token
 * bounds by reference. Two static fields are shared by all instances: a lazily filled System.Array
 * member list and a guard against building an indexer descriptor recursively.
 */
using System;
using System.Collections.Generic;

partial class DataTypeInfo : DataTypeInfoBase
{
    /// <summary>
    /// Built last in the constructor from the declared name, arguments and suffix.
    /// ConvertValueAccess uses it on every loop step, and the list append/insert rewriting uses the
    /// element type's converter.
    /// </summary>
    private readonly InitializerValueConverter       _valueConverter;
    /// <summary>
    /// True only when one of the two mapping lookups returned a non-null mapping. The lookups run
    /// only for types that are not copied by value and are not built-in or enum.
    /// </summary>
    private readonly bool              _hasTypeMapping;
    /// <summary>
    /// Comes from the code model's delegate lookup on the raw type name, and only when there is
    /// neither a generic nor a struct name. It therefore never coexists with _genericTypeMapping.
    /// </summary>
    private readonly DelegateTypeMapping             _customTypeMapping;
    /// <summary>
    /// Filled from the library mapping's generic lookup or struct lookup, whichever name
    /// ClassifyTypeName produced.
    /// </summary>
    private readonly DelegateTypeMapping             _genericTypeMapping;
    /// <summary>
    /// Set for integral, char, boolean, float, double and decimal types, and for a Nullable whose
    /// last type argument is decimal. It excludes the type from element-type resolution.
    /// </summary>
    private readonly bool              _isSimpleValueType;
    private readonly bool              _isInterface;
    /// <summary>
    /// Framework members inherited through the base type or the unit type. ConvertValueAccess tries
    /// them only for the first object and only when no string, char or object branch applied.
    /// </summary>
    private readonly List<CommonMethodParameters.KnownMethod>      _baseMembers;
    private readonly bool              _isNullable;
    private readonly bool              _isString;
    /// <summary>
    /// True for everything that is not a string, a simple value type or an enum. This includes
    /// object, interfaces and collections, which all go through ObjectMemberConverter.
    /// </summary>
    private readonly bool              _isComplexType;
    private readonly bool              _isObject;
    private readonly bool              _isChar;
    private readonly bool              _isBoolean;
    /// <summary>
    /// Marks a type accepted by IsVisualBasicCollection with no type arguments and no mapping. Such
    /// a type is indexed through ConvertKnownCollectionAccess, and ResolveElementTypes then skips
    /// indexer-type resolution.
    /// </summary>
    private readonly bool              _isKnownCollection;

    /// <summary>
    /// These flags are not readonly because AddTypeFlags assigns them. C# allows readonly fields to
    /// be assigned only inside the constructor body, not in methods it calls.
    /// </summary>
    private bool _isDictionary;
    private bool _isHashtable;
    private bool _isConcurrentDictionary;

    private readonly bool _hasUnitType;

    /// <summary>
    /// Collects the framework members of every type name that AddTypeFlags did not recognise while
    /// walking the type and its interfaces. Later passes through the walk can add the same members
    /// again.
    /// </summary>
    private readonly List<CommonMethodParameters.KnownMethod> _simpleImports = new List<CommonMethodParameters.KnownMethod>();

    private bool _isList;
    private bool _isCollection;
    private bool _isEnumerable;

    /// <summary>
    /// The same type without the array suffix. GetIndexedType returns it once every dimension of an
    /// array access has been consumed.
    /// </summary>
    private DataTypeInfo _arrayObjectType;
    /// <summary>
    /// Descriptor for the last generic type argument of a collection type. It is created only when
    /// ResolveElementTypes finds a usable argument.
    /// </summary>
    private DataTypeInfo _elementType;
    /// <summary>
    /// Descriptor for the value type of the first indexer of a non-generic indexed type.
    /// TryGetIndexerType reads it one or two levels deep.
    /// </summary>
    private DataTypeInfo _indexerType;

    /// <summary>
    /// Taken from the first base type of the base type, or else of the unit type. It stays 0 when
    /// neither exists.
    /// </summary>
    public readonly int InheritedTypeArgumentCount;

    public bool IsCollectionType { get; private set; }

    /// <summary>
    /// Stays empty when the type has no first base type.
    /// </summary>
    public readonly string InheritedTypeName = "";

    public readonly bool IsDeclaration;

    public readonly bool IsIndexable;

    /// <summary>
    /// True only for a DotNetStructType unit type that has a struct name, or for a name
    /// FrameworkTypes reports as a structure. Built-ins, simple values and enums are never copied
    /// by value.
    /// </summary>
    public readonly bool IsCopiedByValue;

    public readonly bool IsEnumerator;

    /// <summary>
    /// Shared by all instances. GetFrameworkMembers fills it on first access to ArrayMembers.
    /// </summary>
    private static List<CommonMethodParameters.KnownMethod> _arrayMembersCache;

    /// <summary>
    /// Static guard, true while an indexer value-type descriptor is being built for a type whose
    /// indexer returns that same type. Nested constructors check it and skip their own indexer
    /// resolution.
    /// </summary>
    private static bool _isResolvingIndexerType;

    /// <summary>
    /// Builds a type descriptor from a type name, an optional generic argument string and an
    /// optional array suffix. The flags set here decide which rewrite path ConvertValueAccess takes for each
    /// use of a variable of this type. Empty strings mean no type arguments and not an array.
    /// </summary>
    public DataTypeInfo(string typeName, string typeArguments, string arraySuffix, TypeSignature context, bool isDeclaration)
    {
      // Stored first because ConvertValueAccess binds generic members against it, and the
      // non-array copy built at the end inherits it.
      GenericContext = context;

      // An empty argument string skips both assignments, so TypeArgumentCount keeps the value it
      // had before.
      if (typeArguments.Length > 0)
      {
        DeclaredTypeArguments = typeArguments;
        TypeArgumentCount = TypeArgumentParser.CountTypeArguments(DeclaredTypeArguments);
      }

      if (arraySuffix.Length > 0)
      {
        IsArrayType = true;
        // The suffix is normalised by ConvertArraySuffix before it is stored. The rank is the
        // number of '[' characters in the normalised text, so "[][]" gives a rank of 2.
        string xml = arraySuffix;
        CollectionMemberConverter.ConvertArraySuffix(ref xml);
        DeclaredArraySuffix = xml;
        ArrayRank = StringSearch.CountChar(DeclaredArraySuffix, '[');
      }

      DeclaredTypeName = typeName;

      // Yields the project base type, the unit type, a generic name and a struct name. The generic
      // and struct names are tested by length, so empty means not applicable.
      ClassifyTypeName(isDeclaration, out var voBaseType, out var voUnitType, out var voGenericTypeName, out var voStructTypeName);

      TypeReference voInterfaceType = null;
      // The base type's first parent takes priority over the unit type's. The base path reads
      // TypeName while the unit path reads Name.
      if (voBaseType != null)
      {
        voInterfaceType = voBaseType.FirstBaseType;
        if (voInterfaceType != null)
        {
          InheritedTypeName = voInterfaceType.TypeName;
          InheritedTypeArgumentCount = voInterfaceType.TypeArgumentCount;
        }
      }
      else if (voUnitType != null && voUnitType.FirstBaseType != null)
      {
        InheritedTypeName = voUnitType.FirstBaseType.Name;
        InheritedTypeArgumentCount = voUnitType.FirstBaseType.TypeArgumentCount;
      }

      IsDeclaration = isDeclaration;

      _hasUnitType = voUnitType != null;

      // NotApplicable means the name is not a predefined type, and the enum, interface and
      // collection checks below run instead.
      BuiltInType vmPredefinedType = BuiltInTypeTables.BuiltInTypeOf(DeclaredTypeName);

      var voConvertToFloat   = false;
      var voConvertToDouble  = false;
      var voConvertToDecimal = false;
      var voIsPrimitiveType  = false;

      // Integral types only mark the type as primitive. Each non-integral built-in sets at most
      // one flag, and built-ins not listed here set none.
      if (BuiltInTypeTables.IsIntegralType(vmPredefinedType))
      {
        voIsPrimitiveType = true;
      }
      else if (vmPredefinedType != BuiltInType.NotApplicable)
      {
        if (vmPredefinedType == BuiltInType.Char)
        {
          _isChar = true;
        }
        else if (vmPredefinedType == BuiltInType.Float)
        {
          voConvertToFloat = true;
        }
        else if (vmPredefinedType == BuiltInType.Double)
        {
          voConvertToDouble = true;
        }
        else if (vmPredefinedType == BuiltInType.Boolean)
        {
          _isBoolean = true;
        }
        else if (vmPredefinedType == BuiltInType.Decimal)
        {
          voConvertToDecimal = true;
        }
        else if (vmPredefinedType == BuiltInType.Object)
        {
          _isObject = true;
        }
        else if (vmPredefinedType == BuiltInType.String)
        {
          _isString = true;
        }
      }
      else if (voUnitType != null && voUnitType.DeclaredKind == TypeKind.EnumType)
      {
        IsEnum = true;
      }
      else if (voBaseType != null && voBaseType.DeclaredKind == TypeKind.EnumType)
      {
        IsEnum = true;
      }
      else if (voBaseType != null && voBaseType.DeclaredKind == TypeKind.InterfaceType)
      {
        _isInterface = true;
      }
      else
      {
        string vmEnumName;
        if (voBaseType == null && voGenericTypeName.Length == 0 && voStructTypeName.Length == 0 &&
            EnumLookup.TryGetEnumName(DeclaredTypeName, out vmEnumName))
        {
          IsEnum = true;
        }
        else if (DeclaredTypeName == "IEnumerator" || DeclaredTypeName == "System.Collections.Generic.IEnumerator" || DeclaredTypeName == "System.Collections.IEnumerator")
        {
          IsEnumerator = true;
        }
        else if (voGenericTypeName.Length > 0 && voGenericTypeName == "System.Nullable")
        {
          _isNullable = true;
          if (DeclaredTypeArguments.Length > 0 && BuiltInTypeTables.BuiltInTypeOf(GenericTypeParts.LastTypeArgument(DeclaredTypeArguments)) == BuiltInType.Decimal)
          {
            voConvertToDecimal = true;
          }
        }
        else
        {
          // Flags come from the type's own name first. Only non-generic names then also walk their
          // interfaces, because a generic name's family is already known from its own name.
          AddTypeFlags(DeclaredTypeName, TypeArgumentCount);
          if (voGenericTypeName.Length == 0)
          {
            AddInterfaceFlags(voInterfaceType, DeclaredTypeName, TypeArgumentCount, voBaseType != null);
          }
        }
      }

      if ((voIsPrimitiveType || _isChar || _isBoolean) || voConvertToFloat || voConvertToDouble || voConvertToDecimal)
      {
        _isSimpleValueType = true;
      }

      if (!_isString && !_isSimpleValueType && !IsEnum)
      {
        _isComplexType = true;
      }

      // The copy and mapping decisions below apply only to types that are not built-in, not simple
      // values and not enums. Those types skip indexer discovery as well, and string gets its
      // indexing through _isString instead.
      if (voIsPrimitiveType || _isSimpleValueType || BuiltInTypeTables.IsBuiltInTypeName(DeclaredTypeName))
      {
        IsCopiedByValue = false;
      }
      else if (IsEnum)
      {
        IsCopiedByValue = false;
      }
      else
      {
        // A .NET struct unit type counts as copied by value only when ClassifyTypeName also
        // produced a struct name.
        if (voUnitType != null && voUnitType.DeclaredKind == TypeKind.DotNetStructType)
        {
          if (voStructTypeName.Length > 0)
          {
            IsCopiedByValue = true;
          }
          else
          {
            IsCopiedByValue = false;
          }
        }
        else if (FrameworkTypes.IsStructureType(DeclaredTypeName))
        {
          IsCopiedByValue = true;
        }
        else
        {
          IsCopiedByValue = false;
        }

        if (IsCopiedByValue == false)
        {
          // Lookup order is generic name, then struct name, then the raw typeName in the code
          // model's delegate table. Only the first applicable source is consulted.
          if (voGenericTypeName.Length > 0)
          {
            _genericTypeMapping = LibraryMapping.Instance.FindGenericTypeMapping(voGenericTypeName, TypeArgumentCount);
            _hasTypeMapping = (_genericTypeMapping != null);
          }
          else if (voStructTypeName.Length > 0)
          {
            _genericTypeMapping = LibraryMapping.Instance.FindStructTypeMapping(voStructTypeName, TypeArgumentCount);
            _hasTypeMapping = (_genericTypeMapping != null);
          }
          else
          {
            _customTypeMapping = CodeModel.Instance.FindDelegateMapping(typeName, TypeArgumentCount);
            _hasTypeMapping = (_customTypeMapping != null);
          }
        }

        // Indexers are looked for only when no delegate mapping was found. A known collection
        // bypasses the lookup and gets HasIndexer directly.
        if (_hasTypeMapping == false)
        {
          if (DeclaredTypeArguments.Length == 0 && DeclarationLines.IsVisualBasicCollection(typeName))
          {
            HasIndexer = true;
            _isKnownCollection = true;
          }
          else
          {
            // The source is chosen in this order: generic collection indexers, struct indexers,
            // the project base type's default properties, then non-generic framework collections.
            if (voGenericTypeName.Length > 0)
            {
              Indexers = LibraryMapping.Instance.GetGenericCollectionIndexers(voGenericTypeName, TypeArgumentCount);
            }
            else if (voStructTypeName.Length > 0)
            {
              Indexers = LibraryMapping.Instance.GetStructIndexers(voStructTypeName, TypeArgumentCount);
            }
            else if (voBaseType != null)
            {
              Indexers = CodeModel.Instance.DefaultPropertiesOf(voBaseType.TypeName, TypeArgumentCount);
            }
            else
            {
              Indexers = FrameworkTypes.NonGenericCollectionIndexers(typeName, TypeArgumentCount);
            }

            // An empty indexer list counts the same as none, so HasIndexer needs at least one
            // entry.
            HasIndexer = (Indexers != null && Indexers.Count > 0);
          }
        }
      }

      if (voBaseType != null)
      {
        // The base type wins over the unit type. With neither, _baseMembers stays null and the
        // base-member rewrite in ConvertValueAccess is skipped.
        _baseMembers = voBaseType.InheritedFrameworkMembers;
      }
      else if (voUnitType != null)
      {
        _baseMembers = voUnitType.BaseFrameworkMembers;
      }

      _valueConverter = new InitializerValueConverter(DeclaredTypeName, DeclaredTypeArguments, DeclaredArraySuffix);

      // An array gets a copy with an empty suffix, so the recursion stops after one level. A
      // non-array type resolves its element or indexer type only if it could be a container,
      // meaning it is not a simple value, string, mapped delegate, enum or Nullable.
      if (DeclaredArraySuffix.Length > 0)
      {
        _arrayObjectType = new DataTypeInfo(typeName, DeclaredTypeArguments, "", GenericContext, isDeclaration);
      }
      else if (_isSimpleValueType == false && _isString == false && _hasTypeMapping == false && IsEnum == false && _isNullable == false)
      {
        ResolveElementTypes(isDeclaration, _isKnownCollection);
      }

      // Strings count as indexable even though they have no indexer list.
      IsIndexable = (IsArrayType || HasIndexer || _isString);
    }

    public bool SupportsIndexing => IsIndexable;

    /// <summary>
    /// Prefers the custom mapping over the generic one. It reports false with a null mapping
    /// whenever _hasTypeMapping is off.
    /// </summary>
    public bool TryGetTypeMapping(out DelegateTypeMapping typeMapping)
    {
      if (_hasTypeMapping)
      {
        if (_customTypeMapping != null)
        {
          typeMapping = _customTypeMapping;
          return true;
        }
        if (_genericTypeMapping != null)
        {
          typeMapping = _genericTypeMapping;
          return true;
        }

        typeMapping = null;
        return false;
      }

      typeMapping = null;
      return false;
    }

		/// <summary>
		/// Adds collection flags for an interface chain. A project type is found with TryFindType,
		/// its interfaces are collected, and the method recurses on its own first base type with
		/// hasBaseType true. Types the project does not declare are resolved through the library
		/// mapping instead. Names starting with "System." are only flagged, never looked up
		/// further.
		/// </summary>
		private void AddInterfaceFlags(TypeReference interfaceType, string typeName, int typeArgumentCount, bool hasBaseType)
    {
      if (interfaceType != null)
      {
        AddTypeFlags(interfaceType.TypeName, interfaceType.TypeArgumentCount);

        if (StringSearch.StartsWith(interfaceType.TypeName, "System.") == false)
        {
          if (CodeModel.Instance.TryFindType(interfaceType.TypeName, interfaceType.TypeArgumentCount, out var voParentBaseType))
          {
            var vrInterfaceNamespaces = new HashSet<TypeReference>();
            CodeModel.Instance.CollectInterfaces(voParentBaseType.TypeName, voParentBaseType.TypeArgumentCount, vrInterfaceNamespaces);
            foreach (var voInterfaceNamespace in vrInterfaceNamespaces)
            {
              AddTypeFlags(voInterfaceNamespace.TypeName, voInterfaceNamespace.TypeArgumentCount);
            }

            // Checked before the recursive step so that a cancelled conversion stops walking deep
            // hierarchies.
            if (App.CancelConversion)
            {
              return;
            }

            AddInterfaceFlags(voParentBaseType.FirstBaseType, voParentBaseType.TypeName, voParentBaseType.TypeArgumentCount, true);
          }
          else
          {
            var vrNamespaces = LibraryMapping.Instance.GetImplementedInterfaces(interfaceType.TypeName, interfaceType.TypeArgumentCount);
            if (vrNamespaces != null)
            {
              foreach (TypeReference voNamespace in vrNamespaces)
              {
                AddTypeFlags(voNamespace.Name, voNamespace.TypeArgumentCount);
              }
            }
          }
        }
      }

      // With a project base type, the interfaces of typeName itself are collected, and each
      // non-System interface also contributes its library-mapped interfaces. This also ends the
      // recursion once the chain has no first base type.
      if (hasBaseType)
      {
        var vrInterfaceNamespaces = new HashSet<TypeReference>();
        CodeModel.Instance.CollectInterfaces(typeName, typeArgumentCount, vrInterfaceNamespaces);
        foreach (var voInterfaceNamespace in vrInterfaceNamespaces)
        {
          AddTypeFlags(voInterfaceNamespace.TypeName, voInterfaceNamespace.TypeArgumentCount);

          if (StringSearch.StartsWith(voInterfaceNamespace.TypeName, "System.") == false)
          {
            var vrNamespaces = LibraryMapping.Instance.GetImplementedInterfaces(voInterfaceNamespace.TypeName, voInterfaceNamespace.TypeArgumentCount);
            if (vrNamespaces != null)
            {
              foreach (TypeReference voNamespace in vrNamespaces)
              {
                AddTypeFlags(voNamespace.Name, voNamespace.TypeArgumentCount);
              }
            }
          }
        }
      }
      else if (StringSearch.StartsWith(typeName, "System.") == false)
      {
        var vrNamespaces = LibraryMapping.Instance.GetImplementedInterfaces(typeName, typeArgumentCount);
        if (vrNamespaces != null)
        {
          foreach (TypeReference voNamespace in vrNamespaces)
          {
            AddTypeFlags(voNamespace.Name, voNamespace.TypeArgumentCount);
          }
        }
      }
    }

    /// <summary>
    /// Sets at most one of the list, dictionary, collection or enumerable flags per call. Repeated
    /// calls from interface walking can set several of them across calls, and ConvertValueAccess checks them in
    /// the order list, enumerable, dictionary, collection. Unrecognised names add simple imports
    /// instead, possibly duplicating entries.
    /// </summary>
    private void AddTypeFlags(string typeName, int typeArgumentCount)
    {
      // The list family is tested before dictionaries, so a name accepted by both checks only sets
      // the list flag.
      if (CollectionMemberConverter.IsListFamilyType(typeName))
      {
        _isList = true;
        IsCollectionType = true;
      }
      else if (CollectionTypes.IsDictionaryType(typeName))
      {
        _isDictionary  = true;
        IsCollectionType = true;

        // The Hashtable and ConcurrentDictionary sub-flags are matched by short or fully qualified
        // name. They are passed on to ConvertDictionaryMember.
        if (typeName == "Hashtable" || typeName == "System.Collections.Hashtable")
        {
          _isHashtable = true;
        }
        else if (typeName == "ConcurrentDictionary" || typeName == "System.Collections.Concurrent.ConcurrentDictionary")
        {
          _isConcurrentDictionary = true;
        }
      }
      else
      {
        switch (typeName)
        {
          case "ICollection":
          case "System.Collections.Generic.ICollection":
            _isCollection = true;
            break;

          case "IEnumerable":
          case "System.Collections.Generic.IEnumerable":
          case "System.Collections.IEnumerable":
            _isEnumerable = true;
            break;

          default:
            // Any name not recognised above contributes its framework members, if the code model
            // knows any, to _simpleImports. The out value is discarded.
            var vrVBSimpleImports = CodeModel.Instance.FrameworkMembersOf(typeName, typeArgumentCount, out _);
            if (vrVBSimpleImports != null)
            {
              _simpleImports.AddRange(vrVBSimpleImports);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Lazily filled on first access. If GetFrameworkMembers leaves the cache null, the lookup runs
    /// again on the next access.
    /// </summary>
    private static List<CommonMethodParameters.KnownMethod> ArrayMembers {
      get {
        if (_arrayMembersCache == null)
        {
          LibraryMapping.Instance.GetFrameworkMembers("System.Array", 0, out _arrayMembersCache);
        }
        return _arrayMembersCache;
      }
    }

    /// <summary>
    /// True only when an element type was resolved and that element type is itself an enum.
    /// </summary>
    public bool HasEnumElementType => _elementType != null && _elementType.IsEnum;

    /// <summary>
    /// Returns the indexer value type's name and arguments, going one level deeper when
    /// useNestedIndexerType is set and that level exists. Otherwise it falls back to the first
    /// level. The array suffix is always returned empty, and all three outputs are empty when it
    /// returns false.
    /// </summary>
    public override bool TryGetIndexerType(bool useNestedIndexerType, out string typeName, out string typeArguments, out string arraySuffix)
    {
      if (_indexerType != null) {
			  if (useNestedIndexerType && _indexerType._indexerType != null) {
				  typeName = _indexerType._indexerType.DeclaredTypeName;
				  typeArguments               = _indexerType._indexerType.DeclaredTypeArguments;
				  arraySuffix               = "";
			  } else {
				  typeName = _indexerType.DeclaredTypeName;
				  typeArguments               = _indexerType.DeclaredTypeArguments;
				  arraySuffix               = "";
			  }
        return true;
      }

      typeName = "";
      typeArguments               = "";
      arraySuffix               = "";
      return false;
    }

    /// <summary>
    /// Generic types take their element type from the last type argument, and only when
    /// LineHelpers.IsCollectionType accepts the name. Non-generic types with indexers take the
    /// value type of the first indexer, unless the type is a known collection or a resolution is
    /// already in progress.
    /// </summary>
    private void ResolveElementTypes(bool isDeclaration, bool isKnownCollection)
    {
      if (DeclaredTypeArguments.Length > 0)
      {
        HasElementType = LineHelpers.IsCollectionType(DeclaredTypeName);

        if (HasElementType)
        {
          var vmRank = GenericTypeParts.LastTypeArgument(DeclaredTypeArguments);
          // An empty argument or one starting with '(' cannot be parsed as a type, so the element
          // type is dropped. HasIndexer is then left unchanged.
          if (vmRank.Length == 0)
          {
            HasElementType = false;
          }
          else if (StringSearch.StartsWith(vmRank, '('))
          {
            HasElementType = false;
          }
          else
          {
            HasIndexer = true;
            // Splits the argument into a name, type arguments and array suffix, which become the
            // three constructor inputs of the element descriptor. The descriptor has a fresh empty
            // signature, so it carries no generic context.
            TypeNameParser.ParseTypeName(vmRank, out var voChars, out var voCapitalChars, out var voUnderscoreChars);
            _elementType = new DataTypeInfo(voChars, voCapitalChars, voUnderscoreChars, new TypeSignature(), isDeclaration);
          }
        }
      }
      else if (HasIndexer && !isKnownCollection && !_isResolvingIndexerType && Indexers != null)
      {
        // Only the first indexer decides the value type. Its three out parts are normalised before
        // they are used as the name, argument string and suffix.
        Indexers[0].GetValueType(out var voFileName, out var voNamespace, out var voParentClass);
        var vmSnakeCaseFileName = LineHelpers.UnqualifiedName(voFileName);

        // For example, with DeclaredTypeName "A.Node" and a value type "Node", the flag becomes
        // true, so the nested constructor does not resolve Node's indexer again.
        _isResolvingIndexerType = DeclaredTypeName == vmSnakeCaseFileName || StringSearch.EndsWith(DeclaredTypeName, "." + vmSnakeCaseFileName); // if called recursively break cycle

        try
        {
          TypeNames.Normalize(ref voNamespace, ref voParentClass);
          _indexerType = new DataTypeInfo(voFileName, voNamespace, voParentClass, new TypeSignature(), isDeclaration);
        }
        finally
        {
          _isResolvingIndexerType = false;
        }
      }
    }

		/// <summary>
		/// Consumes one index expression that follows position. It appends the consumed text to
		/// token, moves position past it and returns the descriptor of the indexed result. It
		/// returns null when nothing matching follows. adjustmentType tells the caller which kind
		/// of step was taken.
		/// </summary>
		private DataTypeInfo GetIndexedType(ref string line, ref string token, ref int position, out IndexAdjustmentType adjustmentType)
    {
      adjustmentType = IndexAdjustmentType.None;

      if (IsArrayType)
      {
        // An array index must start with a non-empty first index. "a[]", "a[,]" and "a[[" are not
        // treated as element access.
        if (position < line.Length && StringSearch.NextNonSpaceChar(line, position) == '[')
        {
          var vmStartBracket = line.IndexOf('[', position);

          var vmNextChar = StringSearch.NextNonSpaceChar(line, vmStartBracket + 1);
          if (vmNextChar != ']' && vmNextChar != ',' && vmNextChar != '[')
          {
            // EndOfIndexes is expected to close ArrayRank bracket groups. A result of -1 leaves
            // the line and position untouched.
            var vmEndBracket = IndexBrackets.EndOfIndexes(line, vmStartBracket, ArrayRank, out var voCurlyBracketsCount);
            if (vmEndBracket > -1)
            {
              // Rewrites the index brackets in place and can move the end bracket, which is why
              // vmEndBracket is passed by reference and position is updated only after this call.
              TransFunctions.SplitArrayIndexes(ref line, ArrayRank, vmStartBracket, ref vmEndBracket);

              position = vmEndBracket + 1;

              // The array object type is returned only when the bracket count equals the rank.
              // With fewer groups, position has still moved but the result is null, which ends the
              // caller's loop.
              if (voCurlyBracketsCount == ArrayRank)
              {
                token += line.Substring(vmStartBracket, 1 + vmEndBracket - vmStartBracket);

                if (_arrayObjectType != null)
                {
                  adjustmentType = IndexAdjustmentType.ArrayObjectType;
                  return _arrayObjectType;
                }
              }
            }
          }
        }
      }
      else if (HasElementType)
      {
        if (_elementType == null)
        {
          return null;
        }

        // A generic collection element is reached either through "[...]" or through a ".get(...)"
        // call. Both consume up to the matching bracket and yield _elementType.
        if (position < line.Length)
        {
          if (StringSearch.NextNonSpaceChar(line, position) == '[')
          {
            var vmStartBracket = line.IndexOf('[', position);

            var vmEndBracket = StringSearch.MatchingBracket(line, vmStartBracket);
            if (vmEndBracket > -1)
            {
              token += line.Substring(position, 1 + vmEndBracket - position);

              position = vmEndBracket + 1;
              adjustmentType = IndexAdjustmentType.GenericCollectionElementType;

              return _elementType;
            }
          }
          else if (StringSearch.IsMatchAt(line, position, ".get(", false, true, true))
          {
            var vmArgumentStartBracket = line.IndexOf('(', position);

            var vmArgumentEndBracket = StringSearch.MatchingBracket(line, vmArgumentStartBracket);
            if (vmArgumentEndBracket > -1)
            {
              token += line.Substring(position, 1 + vmArgumentEndBracket - position);

              position = vmArgumentEndBracket + 1;
              adjustmentType = IndexAdjustmentType.GenericCollectionElementType;

              return _elementType;
            }
          }
        }
      }
      else if (_indexerType != null)
      {
        // A non-generic indexer is reached only through ".get(" with at least one argument. An
        // empty ".get()" is left alone.
        if (position < line.Length && (StringSearch.IsMatchAt(line, position, ".get(", false, true, true)))
        {
          var vmStartBracket = line.IndexOf('(', position);

          var vmNextChar = StringSearch.NextNonSpaceChar(line, vmStartBracket + 1);
          if (vmNextChar != ')')
          {
            var vmEndBracket = StringSearch.MatchingBracket(line, vmStartBracket);
            if (vmEndBracket > -1)
            {
              token += line.Substring(position, 1 + vmEndBracket - position);

              position = vmEndBracket + 1;
              adjustmentType = IndexAdjustmentType.NonGenericTypeWithIndexer;

              return _indexerType;
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Rewrites the token between tokenStart and tokenEnd and any index chain after it, according
    /// to this type's flags. isHandled is only ever cleared here. replacedMemberAccess reports that
    /// a System.Array or base-member access was rewritten.
    /// </summary>
    public void ConvertValueAccess(ref string line, string declaredTypeName, bool skipDeclarationCheck, ref int tokenStart, ref int tokenEnd, string context, out bool isHandled, out bool replacedMemberAccess)
    {
      isHandled = false;
      replacedMemberAccess = false;

      var vmReplacementType   = DeclaredTypeName;
      var vmReplacementFile   = DeclaredTypeArguments;
      var vmReplacementAssemblyAttributeName = DeclaredArraySuffix;

      DataTypeInfo voObjectType;
      // When the member's declared type can be bound to a concrete type in this context, a fresh
      // descriptor for the bound type is used. Otherwise this descriptor is reused as is.
      if (GenericTypeParts.TryBindMemberType(context, GenericContext, declaredTypeName, ref vmReplacementType, ref vmReplacementFile, ref vmReplacementAssemblyAttributeName, false))
      {
        voObjectType = new DataTypeInfo(vmReplacementType, vmReplacementFile, vmReplacementAssemblyAttributeName, new TypeSignature(), false);
      }
      else
      {
        voObjectType = this;
      }

      // A parenthesised token is widened by one character on each side. The finally block undoes
      // this even after break or an exception.
      var vmParenthesizedNonconstruct = LineHelpers.IsParenthesizedToken(line, tokenStart, tokenEnd);
      if (vmParenthesizedNonconstruct)
      {
        // expand the range so that we can check the characters after and before
        tokenEnd = tokenEnd + 1;
        tokenStart         = tokenStart - 1;
      }

      try
      {
        // Taken after widening, so the token text includes the parentheses. GetIndexedType extends
        // it as it consumes each index.
        var vmToken = line.Substring(tokenStart, tokenEnd - tokenStart);

        var vmFirstIteration = true;
        // The first pass handles the token itself. Later passes continue only while the current
        // descriptor can be indexed further. For a list of lists of int, passes go outer list,
        // inner list after "[i]", then int after "[j]", and the loop stops because int has no
        // element type.
        while (vmFirstIteration || voObjectType.HasElementType || voObjectType._indexerType != null || voObjectType.IsArrayType)
        {
          bool vmIsFirstObject;
          if (vmFirstIteration)
          {
            vmIsFirstObject = true;
            vmFirstIteration = false;
          }
          else
          {
            vmIsFirstObject = false;
            voObjectType = voObjectType.GetIndexedType(ref line, ref vmToken, ref tokenEnd, out var voTokenAdjustmentType);
            if (voObjectType == null)
            {
              break;
            }
          }

          // Runs on every pass, so each indexed level converts the expression next to it with its
          // own converter.
          voObjectType._valueConverter.ConvertAdjacentExpression(ref line, context, ref tokenStart, ref tokenEnd);

          if (voObjectType.IsArrayType)
          {
            ConvertArrayAccess(ref line, vmToken, voObjectType.DeclaredTypeName, voObjectType.DeclaredTypeArguments ,voObjectType.DeclaredArraySuffix, voObjectType.ArrayRank, skipDeclarationCheck, ref tokenStart, ref tokenEnd);

            // A member access after an array token is matched against the System.Array members and
            // ends the loop, whether or not a member was replaced.
            if (tokenEnd < line.Length && StringSearch.NextNonSpaceChar(line, tokenEnd) == '.')
            {
              if (TransFunctions.ConvertKnownMemberAccess(ref line, vmToken, "System.Array",ArrayMembers, tokenStart, tokenEnd))
              {
                replacedMemberAccess = true;
              }
              break;
            }

            continue;
          }

          // For a mapped delegate type, a rewritten assignment ends the loop. Otherwise continue
          // re-checks the loop condition, so indexing may still go on.
          if (voObjectType._hasTypeMapping)
          {
            if ((voObjectType._customTypeMapping != null) || (voObjectType._genericTypeMapping != null))
            {
              if (TryConvertDelegateAssignment(ref line, tokenStart, tokenEnd, voObjectType, voObjectType.DeclaredTypeName, voObjectType.DeclaredTypeArguments))
              {
                break;
              }
              else
              {
                continue;
              }
            }
          }

          if (voObjectType._isKnownCollection)
          {
            ConvertKnownCollectionAccess(ref line, vmToken, ref tokenStart, ref tokenEnd);
          }
          else if (voObjectType.HasIndexer && voObjectType.Indexers != null && voObjectType._hasUnitType == false && voObjectType.IsCollectionType == false)
          {
            if (!voObjectType.IsDeclaration)
            {
              foreach (IndexerInfo voMemberData in voObjectType.Indexers)
              {
                voMemberData.ConvertIndexAccess(ref line, vmToken, ref tokenStart, ref tokenEnd);
              }
            }
          }
          else
          {
            if (voObjectType._simpleImports != null)
            {
              // A local counter is required by the call signature and its result is not used.
              var vmCurrentModuleNamespaceCommentIndicatorsCount = 0;
              OperatorDeclarations.ConvertFrameworkMemberAccess(ref line, vmToken, voObjectType.DeclaredTypeName, voObjectType._simpleImports, null, ref vmCurrentModuleNamespaceCommentIndicatorsCount, ref tokenStart, ref tokenEnd);
            }

            if (voObjectType._isComplexType)
            {
              ObjectMemberConverter.ConvertObjectMember(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }

            if (voObjectType._isString)
            {
              TransFunctions.ConvertStringMemberAccess(ref line, vmToken, ref tokenStart, ref tokenEnd);
              CollectionMemberConverter.ConvertStringMember(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }
            else if (voObjectType._isChar)
            {
              TransFunctions.ConvertCharMemberAccess(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }
            else if (voObjectType._isObject)
            {
              TransFunctions.ConvertObjectMemberAccess(ref line, tokenStart, tokenEnd);
              TransFunctions.ConvertObjectNothingChecks(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }
            else if (vmIsFirstObject && line.IndexOf('.') > -1 && voObjectType._baseMembers != null && TransFunctions.ConvertKnownMemberAccess(ref line, vmToken, voObjectType.DeclaredTypeName, voObjectType._baseMembers, tokenStart, tokenEnd))
            {
              replacedMemberAccess = true;
              break;
            }

            // An enum is converted first. Otherwise the collection families are tried in the order
            // list, enumerable, dictionary, collection, and only the first matching flag is used.
            if (voObjectType.IsEnum)
            {
              TransFunctions.ConvertEnumToString(ref line, ref tokenStart, ref tokenEnd);
            }
            else if (voObjectType._isList)
            {
              CollectionMemberConverter.ConvertListMember(ref line, vmToken, ref tokenStart, ref tokenEnd);

              // For ".append(x)" with exactly one top-level argument, that argument is passed
              // through the element type's converter and written back inside the brackets if the
              // converter succeeds.
              if (tokenEnd < line.Length && StringSearch.IsMatchAt(line, tokenEnd, ".append(", false, true, true))
              {
                var vmStartBracket = line.IndexOf('(', tokenEnd);
                var vmEndBracket = StringSearch.MatchingBracket(line, vmStartBracket);
                if (vmEndBracket > -1)
                {
                  var vmString = StringSearch.BracketContents(line, vmStartBracket, vmEndBracket);
                  if (vmString.Length > 0 && StringSearch.SplitOutside(vmString, ',', false).Length == 1 && voObjectType._elementType != null)
                  {
                    var vmReplacementValue = vmString;
                    if (vmReplacementValue.Length > 0 && voObjectType._elementType._valueConverter.TryConvert(ref vmReplacementValue, context, skipDeclarationCheck, false))
                    {
                      line = StringSearch.ReplaceRange(line, vmStartBracket + 1, vmEndBracket - vmStartBracket - 1, vmReplacementValue);
                    }
                  }
                }
              }
              else if (tokenEnd < line.Length && StringSearch.IsMatchAt(line, tokenEnd, ".insert(", false, true, true))
              {
                var vmStartBracket = line.IndexOf('(', tokenEnd);
                var vmEndBracket = StringSearch.MatchingBracket(line, vmStartBracket);
                if (vmEndBracket > -1)
                {
                  var vmString = StringSearch.BracketContents(line, vmStartBracket, vmEndBracket);
                  if (vmString.Length > 0)
                  {
                    // Only a call with exactly two top-level arguments is changed. The first is
                    // kept trimmed and the second is converted, then both are rejoined with ", ".
                    var voParameters = StringSearch.SplitOutside(vmString, ',', false);
                    if (voParameters.Length == 2 && voObjectType._elementType != null)
                    {
                      var vmReplacementValue = voParameters[1].Trim(); // in Python this is the second argument
                      if (vmReplacementValue.Length > 0 && voObjectType._elementType._valueConverter.TryConvert(ref vmReplacementValue, context, skipDeclarationCheck, false))
                      {
                        line = StringSearch.ReplaceRange(line, vmStartBracket + 1, vmEndBracket - vmStartBracket - 1, voParameters[0].Trim() + ", " + vmReplacementValue); // in Python this is the first argument
                      }
                    }
                  }
                }
              }
            }
            else if (voObjectType._isEnumerable)
            {
              CollectionMemberConverter.ConvertEnumerableMember(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }
            else if (voObjectType._isDictionary)
            {
              CollectionMemberConverter.ConvertDictionaryMember(ref line, vmToken, ref tokenStart, ref tokenEnd, voObjectType._isConcurrentDictionary, voObjectType._isHashtable);
            }
            else if (voObjectType._isCollection)
            {
              CollectionMemberConverter.ConvertCollectionMember(ref line, vmToken, ref tokenStart, ref tokenEnd);
            }
          }
        }
      }
      finally
      {
        // Undoes the widening so the caller gets bounds for the bare token.
        if (vmParenthesizedNonconstruct)
        {
          tokenStart = tokenStart + 1;
          tokenEnd = tokenEnd - 1;
        }
      }
    }

		/// <summary>
		/// Rewrites "name = target" for a delegate-mapped type into a call of the mapped function
		/// with the target and a receiver. It returns false unless a single '=' follows the token.
		/// The text before the token must be empty or exactly typeName plus typeArguments. The
		/// right side must be a delegate creation, an AddressOf target, a lambda, or a plain name
		/// ending the statement.
		/// </summary>
		private static bool TryConvertDelegateAssignment(ref string line, int tokenStart, int tokenEnd, DataTypeInfo objectType, string typeName, string typeArguments)
    {
      if (tokenEnd >= line.Length)
      {
        return false;
      }

      if (StringSearch.NextNonSpaceChar(line, tokenEnd) == '=')
      {
        var vmAssignmentCharacter = line.IndexOf('=', tokenEnd);

        if (StringHelper.CharAt(line, 1 + vmAssignmentCharacter) == '=')
        {
          return false;
        }
        else if ((line.Substring(0, tokenStart).Trim().Length > 0) && (line.Substring(0, tokenStart).Trim() != (typeName + typeArguments)))
        {
          return false;
        }

        // Outer parentheses are dropped only when they enclose the whole remainder of the line.
        // The close bracket is removed first so the open bracket's index stays valid.
        if (StringSearch.NextNonSpaceChar(line, vmAssignmentCharacter + 1) == '(')
        {
          var vmOpenBracket = line.IndexOf('(', vmAssignmentCharacter + 1);
          var vmCloseBracket = StringSearch.MatchingBracket(line, vmOpenBracket);
          if (vmCloseBracket > 0 && vmCloseBracket + 1 == line.Length)
          {
            line = line.Remove(vmCloseBracket, 1);
            line = line.Remove(vmOpenBracket, 1);
          }
        }

        var vmLeftOverNextToken       = WordSearch.DottedNameAt(line, vmAssignmentCharacter + 1);
        var vmLambdaCharacter        = -1;
        var vmParametersString        = "";
        var voReplacedParametersString = false;
        var vmNewValue          = "";
        var vmLambdaExpressionContainsKeyword = false;
        var vmLambdaExpression          = "";
        var vmIsAddressOf          = false;
        if (vmLeftOverNextToken == "new")
        {
          var vmCharacter = OrdinalSearch.IndexOf(line, "new", vmAssignmentCharacter + 1);
          // A delegate creation yields either a target name or a lambda. When it yields neither,
          // the assignment is not rewritten.
          DelegateCreation.ReadDelegateCreation(line, vmCharacter, out vmNewValue, out vmIsAddressOf, out var voEndIndex, out var voEndStatementIndex, out var voLambdaExpression);

          if (vmNewValue.Length > 0)
          {
            voReplacedParametersString = true;
          }
          else if (voLambdaExpression)
          {
            vmLambdaCharacter = OrdinalSearch.IndexOf(line, "=>", voEndIndex);
            if (voEndStatementIndex > -1)
            {
              vmLambdaExpressionContainsKeyword = true;
            }
          }
          else { return false; }
        }
        else
        {
          if (vmLeftOverNextToken == Keywords.AddressOf)
          {
            // The target is the dotted name that follows the AddressOf keyword. It is bound to a
            // receiver later.
            var vmNextNonWhiteSpaceCharacter = StringSearch.IndexOfWord(line, Keywords.AddressOf, vmAssignmentCharacter + 1, true) + Keywords.AddressOf.Length;
            vmNewValue = WordSearch.DottedNameAt(line, vmNextNonWhiteSpaceCharacter);
            voReplacedParametersString = true;
            vmIsAddressOf = true;
          }
          if (vmNewValue.Length == 0)
          {
            if (vmLeftOverNextToken.Length == 0)
            {
              if (StringSearch.NextNonSpaceChar(line, vmAssignmentCharacter + 1) == '(')
              {
                var vmOpenBracket = line.IndexOf('(', vmAssignmentCharacter + 1);
                var vmCloseBracket = StringSearch.MatchingBracket(line, vmOpenBracket);
                // A parenthesised parameter list counts only when "=>" directly follows its
                // closing bracket. Any other parenthesised right side returns false.
                if (vmCloseBracket > -1 && vmCloseBracket < line.Length - 1)
                {
                  if (StringSearch.IsMatchAt(line, vmCloseBracket + 1, "=>", true, true, true))
                  {
                    vmLambdaCharacter            = OrdinalSearch.IndexOf(line, "=>", vmCloseBracket + 1);
                    // The body counts as present only when at least two characters follow "=>".
                    // For example, in a line of length 10 with "=>" at index 6, 8 < 9 is true.
                    vmLambdaExpressionContainsKeyword = (vmLambdaCharacter + 2 < line.Length - 1);
                    var vmArguments = line.Substring(vmOpenBracket + 1, vmCloseBracket - vmOpenBracket - 1);
                    if (vmArguments.Length > 0)
                    {
                      var voArguments = StringSearch.SplitOutside(vmArguments, ',', false);
                      vmParametersString = "";
                      for (var viIndex = 0; viIndex < voArguments.Length; viIndex++)
                      {
                        if (viIndex > 0)
                        {
                          vmParametersString += ", ";
                        }

                        // Each parameter is reduced to the dotted name that DottedNameBefore finds
                        // in the trimmed argument, and the results are joined with ", ".
                        var vmArgument = WordSearch.DottedNameBefore(voArguments[viIndex].Trim(), -1);
                        vmParametersString += vmArgument;
                      }
                    }
                  }
                  else { return false; }
                }
              }
            }
            else
            {
              // A single bare identifier followed by "=>" is a one-parameter lambda, and that
              // identifier becomes the parameter list.
              var vmConstructCharacter = OrdinalSearch.IndexOf(line, vmLeftOverNextToken, vmAssignmentCharacter + 1) + vmLeftOverNextToken.Length;
              if (StringSearch.IsMatchAt(line, vmConstructCharacter, "=>", true, true, true))
              {
                vmLambdaCharacter            = OrdinalSearch.IndexOf(line, "=>", vmConstructCharacter);
                vmLambdaExpressionContainsKeyword = (vmLambdaCharacter + 2 < line.Length - 1);
                vmParametersString          = vmLeftOverNextToken;
              }
            }

            // With no lambda, a right side that ends with the leading dotted name, ignoring
            // trailing ';' and spaces, is treated as a method reference.
            if (vmLambdaCharacter == -1 && StringSearch.EndsWith(line.Substring(vmAssignmentCharacter + 1).TrimEnd(';', ' '), vmLeftOverNextToken))
            {
              vmNewValue          = vmLeftOverNextToken;
              voReplacedParametersString = true;
            }
          }
        }

        // The body is extracted only for lambdas that have text after the arrow.
        if (vmLambdaCharacter > -1 && vmLambdaExpressionContainsKeyword)
        {
          GetLambdaBody(line, vmLambdaCharacter, out vmLambdaExpression);
          voReplacedParametersString = true;
        }

        if (voReplacedParametersString)
        {
          string vmFunctionToCall;
          // The emitted function is the mapping's PythonName, falling back to the declared type
          // name.
          if (objectType._customTypeMapping != null)
          {
            vmFunctionToCall = objectType._customTypeMapping.PythonName;
          }
          else if (objectType._genericTypeMapping != null)
          {
            vmFunctionToCall = objectType._genericTypeMapping.PythonName;
          }
          else
          {
            vmFunctionToCall = typeName;
          }

          if (vmNewValue.Length > 0)
          {
            // A bare identifier is qualified with the current module name, and a "this." prefix is
            // replaced by it or simply removed. With module "m", "Handler" and "this.Handler" both
            // become "m.Handler".
            var vmLeftOverCurrentModuleName = TypeContext.Instance.GetModuleName();
            if (vmNewValue.IndexOf('.') == -1)
            {
              if (vmLeftOverCurrentModuleName.Length > 0 && WordSearch.IsIdentifier(vmNewValue))
              {
                vmNewValue = vmLeftOverCurrentModuleName + "." + vmNewValue;
              }
            }
            else if (StringSearch.StartsWith(vmNewValue, "this."))
            {
              if (vmLeftOverCurrentModuleName.Length > 0)
              {
                vmNewValue = vmLeftOverCurrentModuleName + "." + vmNewValue.Substring("this.".Length);
              }
              else
              {
                vmNewValue = vmNewValue.Substring("this.".Length);
              }
            }

            // Shared method references are emitted with None as the receiver and all other targets
            // with self. Everything after '=' on the line is replaced.
            if (vmIsAddressOf && CodeModel.Instance.IsSharedMethodReference(vmNewValue))
            {
              line = line.Substring(0, vmAssignmentCharacter + 1) + " " + vmFunctionToCall + "(" + vmNewValue + ", None)";
            }
            else
            {
              line = line.Substring(0, vmAssignmentCharacter + 1) + " " + vmFunctionToCall + "(" + vmNewValue + ", self)";
            }
          }
          else if (vmLambdaExpression.Length > 0)
          {
            // Lambdas are always emitted with None as the receiver, with or without a parameter
            // list.
            if (vmParametersString.Length > 0)
            {
              line = line.Substring(0, vmAssignmentCharacter + 1) + " " + vmFunctionToCall + "(lambda " + vmParametersString + " : " + vmLambdaExpression + ", None)";
            }
            else
            {
              line = line.Substring(0, vmAssignmentCharacter + 1) + " " + vmFunctionToCall + "(lambda : " + vmLambdaExpression + ", None)";
            }
          }
          return true;
        }
      }
      return false;
    }

		/// <summary>
		/// When "=&gt;" sits inside round brackets, the body runs to the enclosing bracket's match
		/// and is cut at the first top-level comma. For example, "f((x) =&gt; x + 1, y)" gives "x +
		/// 1". Otherwise the body is the rest of the line without a trailing ';'.
		/// </summary>
		private static void GetLambdaBody(string line, int lambdaIndex, out string lambdaBody)
    {
      var vmRightOfLambda = lambdaIndex + 2;
      if (StringSearch.IsInside(line, lambdaIndex, BracketKind.Round))
      {
        var vmStartBracket = StringSearch.EnclosingBracket(line, lambdaIndex, BracketKind.Round);
        var vmEndBracket = StringSearch.MatchingBracket(line, vmStartBracket);
        if (vmEndBracket > -1)
        {
          var voString = line.Substring(vmRightOfLambda, vmEndBracket - vmRightOfLambda).Trim();
          var voParameters = StringSearch.SplitOutside(voString, ',', false);
          lambdaBody = voParameters[0];
        }
        else
        {
          lambdaBody = line.Substring(vmRightOfLambda).Trim().TrimEnd(';');
        }
      }
      else
      {
        lambdaBody = line.Substring(vmRightOfLambda).Trim().TrimEnd(';');
      }
    }

		private static void ConvertArrayAccess(ref string line, string token, string typeName, string typeArguments, string arraySuffix, int arrayRank, bool skipDeclarationCheck, ref int tokenStart, ref int tokenEnd)
    {
      // A bounded array declaration rewrite can shift the token. It is found again as the first
      // whole-word match from the start of the line.
      if (!skipDeclarationCheck && TransFunctions.ConvertBoundedArrayDeclaration(ref line, token, tokenStart, typeName, typeArguments))
      {
        tokenStart = StringSearch.IndexOfWord(line, token, 0, true);
        tokenEnd = tokenStart + token.Length;
      }

      if (tokenEnd < line.Length && StringSearch.NextNonSpaceChar(line, tokenEnd) == '(')
      {
        var vmStartBracket = line.IndexOf('(', tokenEnd);

        // Empty parentheses return before ConvertArrayMember, so member conversion does not run
        // for such a token.
        if (StringSearch.NextNonSpaceChar(line, vmStartBracket + 1) == ')')
        {
          return; // do nothing, as there are no indices
        }
        else
        {
          TransFunctions.ConvertIndexParentheses(ref line, vmStartBracket, arrayRank);
        }
      }

      CollectionMemberConverter.ConvertArrayMember(ref line, token, ref tokenStart, ref tokenEnd);
    }

		/// <summary>
		/// Item access is handled first as a call taking exactly one argument. Then a following
		/// ".Add(...)" call is padded with null arguments up to four. For example, "x, k" becomes
		/// "x, k, null, null", while calls with four or more arguments are left unchanged.
		/// </summary>
		private static void ConvertKnownCollectionAccess(ref string line, string token, ref int tokenStart, ref int tokenEnd)
    {
      TransFunctions.ProcessLimitedFunction(ref line, token, ref tokenStart, ref tokenEnd, 1, 1, "Item", false, false, true, false, false);

      if (tokenEnd < line.Length && StringSearch.IsMatchAt(line, tokenEnd, ".Add", false, false, false))
      {
        var vmStartBracket = line.IndexOf('(', tokenEnd);

        if (vmStartBracket > -1)
        {
          var voParameters = StringSearch.BracketContents(line, vmStartBracket);
          var vmParameters = voParameters;

          var voArguments = StringSearch.SplitOutside(voParameters, ',', false);
          if (voArguments.Length < 4)
          {
            for (var i = 4 - voArguments.Length; i >= 1; i--)
            {
              vmParameters += ", null";
            }

            line = StringSearch.ReplaceRange(line, 1 + vmStartBracket, voParameters.Length, vmParameters);
          }
        }
      }
    }
}
