/*
 * Fills a caller-supplied dictionary with a text, a severity and a boolean flag for each
 * conversion message type. The shared, VB and Python default sets are added first, then the
 * VB-to-Python entries below. Dictionary.Add throws ArgumentException on a repeated key, so each
 * type listed here must be absent from the three default sets and from the dictionary passed in,
 * and may appear only once.
 */
using System;
using System.Collections.Generic;

namespace VBtoPython
{
    internal static class Defaults
    {
        /// <summary>
        /// Must be given a dictionary that holds none of these keys yet; calling it twice on the
        /// same dictionary throws at the first repeated key.
        /// </summary>
        public static void AddConversionMessages(Dictionary<ConversionMessageType, ConversionMessageInfo> messages)
        {
            // With Add, the order of the three sets and the local entries does not change the
            // final contents; it only decides which duplicate key would throw first.
            SharedMessageDefaults.Add(messages);
            VBMessageDefaults.Add(messages);
            PythonMessageDefaults.Add(messages);

            messages.Add(ConversionMessageType.OpImplicit, new ConversionMessageInfo("Occurrences of 'op_Implicit' must be converted manually:", MessageSeverity.Task, false));
            // App.ProductName is read when this method runs, so each text carries the product name
            // current at that moment.
            messages.Add(ConversionMessageType.ReDimPreserve, new ConversionMessageInfo("'Redim Preserve' is not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ByRefOptionalParameters, new ConversionMessageInfo("'ByRef' optional parameters are not converted by " + App.ProductName + ":", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.NoEquivalentToGetLowerBound, new ConversionMessageInfo("There is no equivalent to 'GetLowerBound' in Python:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.OperatorOverloadNotConverted, new ConversionMessageInfo("The following operator overload is not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.PartialMethods, new ConversionMessageInfo("Python does not support 'partial' methods:", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.NoPreprocessor, new ConversionMessageInfo("There is no preprocessor in Python:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToLINQQueries, new ConversionMessageInfo("There is no Python equivalent to LINQ queries:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.EventCannotBeConvertedToPython, new ConversionMessageInfo("Events are not converted to Python:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.UnmanagedDLLAccessOlderStyle, new ConversionMessageInfo("Unmanaged dll access must be converted manually:", MessageSeverity.Task, false));
            // The older and newer unmanaged dll access types share one text and differ only in the
            // boolean flag, so they remain separate keys with separate settings.
            messages.Add(ConversionMessageType.UnmanagedDLLAccessNewerStyle, new ConversionMessageInfo("Unmanaged dll access must be converted manually:", MessageSeverity.Task, true));
            // Unlike the Task entries around them, the two character-test comparisons and the
            // 'Shadows' entry are Warning severity; their texts describe a counterpart that
            // behaves differently rather than a construct left unconverted.
            messages.Add(ConversionMessageType.DotNetIsLetterVsPythonIsAlpha, new ConversionMessageInfo(".NET 'isLetter' is not identical to Python 'isalpha' (review .NET and Python documentation):", MessageSeverity.Warning, true));
            messages.Add(ConversionMessageType.DotNetIsLetterOrDigitVsPythonIsAlnum, new ConversionMessageInfo(".NET 'isLetterOrDigit' is not identical to Python 'isalnum' (review .NET and Python documentation):", MessageSeverity.Warning, true));
            messages.Add(ConversionMessageType.FormatSpecifierIsNotConverted, new ConversionMessageInfo("The '...' format specifier is not converted to Python:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToAttributes, new ConversionMessageInfo("VB attributes do not have Python equivalents:", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.SyncLockBlock, new ConversionMessageInfo(App.ProductName + " does not convert 'SyncLock' blocks:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToXMLLiterals, new ConversionMessageInfo("Python has no equivalent to VB's XML literals syntax:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.TupleVariable, new ConversionMessageInfo("Tuple variables are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.TupleReturningMethod, new ConversionMessageInfo("Methods returning tuples are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.CouldNotResolveNamedParameters, new ConversionMessageInfo(App.ProductName + " could not resolve the named parameters in the following line:", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.LocalStaticVariablesNotConverted, new ConversionMessageInfo("Local static variables are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.OnErrorGoTo, new ConversionMessageInfo("'On Error GoTo' statements are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToShadows, new ConversionMessageInfo("There is no Python equivalent to VB's 'Shadows':", MessageSeverity.Warning, true));
            messages.Add(ConversionMessageType.NoGoto, new ConversionMessageInfo("There is no 'GoTo' in Python:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ExitTry, new ConversionMessageInfo("'Exit Try' statements have no equivalent in Python:", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.ExitStatementNotMatchingImmediatelyEnclosingBlock, new ConversionMessageInfo("Exit statements not matching the immediately enclosing block are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.ContinueStatementNotMatchingImmediatelyEnclosingBlock, new ConversionMessageInfo("Continue statements not matching the immediately enclosing block are not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.CatchFilter, new ConversionMessageInfo("Catch filters are not available in Python:", MessageSeverity.Task, true));
            // The type alias, namespace alias and type import entries are the only Note-severity
            // entries added here.
            messages.Add(ConversionMessageType.TypeAliases, new ConversionMessageInfo("There is no Python equivalent to VB type aliases:", MessageSeverity.Note, false));
            messages.Add(ConversionMessageType.NamespaceAliases, new ConversionMessageInfo("There is no Python equivalent to VB namespace aliases:", MessageSeverity.Note, false));
            messages.Add(ConversionMessageType.ImportingType, new ConversionMessageInfo("There is no Python equivalent to VB type imports:", MessageSeverity.Note, false));
            messages.Add(ConversionMessageType.NoEquivalentToObjectInitializers, new ConversionMessageInfo("There is no direct Python equivalent to VB object initializers:", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToAddHandler, new ConversionMessageInfo("Python has no equivalent to 'AddHandler':", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToRemoveHandler, new ConversionMessageInfo("Python has no equivalent to 'RemoveHandler':", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToYield, new ConversionMessageInfo("The 'Yield' keyword is not converted by " + App.ProductName + ":", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToResume, new ConversionMessageInfo("Python has no equivalent to 'Resume':", MessageSeverity.Task, false));
            messages.Add(ConversionMessageType.NoEquivalentToHandlesClause, new ConversionMessageInfo("Python has no direct equivalent to the VB 'Handles' clause:", MessageSeverity.Task, true));
            messages.Add(ConversionMessageType.CouldNotConfirmAliasAsNamespaceOrType, new ConversionMessageInfo(App.ProductName + " could not confirm whether this is a namespace alias or a type alias:", MessageSeverity.Task, false));
        }
    }
}
