// The other names of the shared enums and converters, for every file that calls them so.
global using BlockType = BlockKind;
global using OffsetType = BlockKind;
global using HeaderKind = LineKind;
global using BasicType = BuiltInType;
global using VariableType = BuiltInType;
global using ExpressionType = BuiltInType;
global using NoteType = ConversionMessageType;
global using WarningMessages = ConversionMessageType;
global using ConversionMessages = ConversionMessageType;
global using LogStyle = ConversionMessageType;
global using CsToVbTransformation = ConversionMessageType;
global using StatementConverter = TransFunctions;
global using RegionOption = RegionHandlingOption;
