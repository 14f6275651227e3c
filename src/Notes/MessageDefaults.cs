/*
 * Builds the table of conversion notes. Each Add method puts one ConversionMessageInfo per
 * ConversionMessageType into the dictionary it is handed, holding the note's lead-in text, its
 * MessageSeverity and a Boolean flag. The shared, VB and Python groups write into the same kind of
 * dictionary, so one table comes from calling each of them once on it. Dictionary.Add throws
 * ArgumentException for a key already present, so no message type may sit in two groups and no
 * group may be added twice to one dictionary. Every text ends in a colon, so it reads as a lead-in
 * to whatever is shown after it.
 */
using System.Collections.Generic;

namespace VBtoPython
{
    /// <summary>
    /// Notes raised by the steps the converters share: the cleanup pass and the cast and loop
    /// rewriting.
    /// </summary>
    internal static class SharedMessageDefaults
    {
        /// <summary>
        /// Adds seven entries. The two Boolean cast entries are Notes, the generic cast, step
        /// increment and division entries are Warnings, and the string literal and XML namespace
        /// entries are Tasks.
        /// </summary>
        public static void Add(Dictionary<ConversionMessageType, ConversionMessageInfo> messages)
        {
            messages.Add(ConversionMessageType.StringLiteralCloseNotFound, new ConversionMessageInfo("The closing quote of a string literal was not found on the following line:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.TargetLanguageDoesNotAllowImportingXMLNamespaces, new ConversionMessageInfo("Python does not allow importing XML namespaces:", MessageSeverity.Task, false));
            // In VB, CInt(True) is -1 and CUInt(True) is 4294967295, the UInteger maximum; these
            // two Notes describe that behavior.
            messages.Add(ConversionMessageType.CastOfBooleanToSignedIntegerOrFloatingPoint, new ConversionMessageInfo("A Boolean cast to a signed or floating point type gives -1 for 'True', as in VB:", MessageSeverity.Note, true));
            messages.Add(ConversionMessageType.CastOfBooleanToUnsignedInteger, new ConversionMessageInfo("A Boolean cast to an unsigned type gives the type's maximum value for 'True', as in VB:", MessageSeverity.Note, true));
            messages.Add(ConversionMessageType.CTypeTargetIsGenericTypeParameter, new ConversionMessageInfo("Casts to a generic type are not checked by " + App.ProductName + ":", MessageSeverity.Warning, true));
            // A VB For loop counts up or down by the sign of its Step, so when the sign is not
            // known the direction of the converted loop is left open.
            messages.Add(ConversionMessageType.StepIncrementNotConfirmedPositiveOrNegative, new ConversionMessageInfo("The step increment was not confirmed to be positive or negative:", MessageSeverity.Warning, true));
            // In Python 3, 7 / 2 gives 3.5 while 7 // 2 gives 3, so a division of integer operands
            // may need '//'.
            messages.Add(ConversionMessageType.PossibleIntegerDivision, new ConversionMessageInfo("Check whether this division should be an integer division ('//') in Python:", MessageSeverity.Warning, false));
        }
    }

    /// <summary>
    /// Notes on VB constructs that have no conversion.
    /// </summary>
    internal static class VBMessageDefaults
    {
        /// <summary>
        /// Adds eleven entries, all Tasks; only the parameter attributes entry carries true as its
        /// flag.
        /// </summary>
        public static void Add(Dictionary<ConversionMessageType, ConversionMessageInfo> messages)
        {
            messages.Add(ConversionMessageType.AppConvertsFromVBDotNetNotVB6, new ConversionMessageInfo(App.ProductName + " converts from VB.NET, not VB6:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.MyClassKeyword, new ConversionMessageInfo("Python has no equivalent to the VB 'MyClass' keyword:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.LikeOperator, new ConversionMessageInfo("The VB 'Like' operator is not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ReDimCouldNotBeResolved, new ConversionMessageInfo(App.ProductName + " could not resolve the following 'ReDim' statement:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ResumeStatementNotConverted, new ConversionMessageInfo("'Resume' statements are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ResumeNextStatementNotConverted, new ConversionMessageInfo("'Resume Next' statements are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.OnErrorResumeNextStatementNotConverted, new ConversionMessageInfo("'On Error Resume Next' statements are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.OnErrorGotoNegativeOneNotConverted, new ConversionMessageInfo("'On Error GoTo -1' statements are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ExitSelectMustBeManuallyConverted, new ConversionMessageInfo("The following 'Exit Select' must be converted manually:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.UnmanagedDLLAccess, new ConversionMessageInfo("Unmanaged dll access must be converted manually:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ParameterAttributes, new ConversionMessageInfo("VB parameter attributes do not have Python equivalents:", MessageSeverity.Task, true));
        }
    }

    /// <summary>
    /// Notes on what Python itself does not allow.
    /// </summary>
    internal static class PythonMessageDefaults
    {
        /// <summary>
        /// Adds three Task entries, each with the flag false.
        /// </summary>
        public static void Add(Dictionary<ConversionMessageType, ConversionMessageInfo> messages)
        {
            messages.Add(ConversionMessageType.MethodOverloads, new ConversionMessageInfo("Python does not allow method overloads:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.MultipleConstructors, new ConversionMessageInfo("Python does not allow multiple constructors:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.BlockLambda, new ConversionMessageInfo("Python lambdas hold a single expression, so multi-line lambdas are not converted:", MessageSeverity.Task, false));
        }
    }
}
