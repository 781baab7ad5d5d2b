/*
 * Holds a display text, a function name, an optional warning and argument values. The Editor
 * attribute names CallFunctionEditor, and ToString shows Text.
 */
using System;
using MelviLix.Object.Attributes;

namespace MelviLix.Node.Settings
{
    [Serializable]
    [Editor(typeof(CallFunctionEditor))]
    public class CallFunction
    {
        public string Text { get; set; }
        public string FunctionName { get; set; }
        public string Warning { get; set; }
        public object[] Parameters { get; set; }

        public CallFunction() { }

        /// <summary>
        /// When omitted, Warning defaults to empty and Parameters to null.
        /// </summary>
        public CallFunction(string text, string functionName, string warning = "", object[] param = null)
        {
            Text = text;
            FunctionName = functionName;
            Warning = warning;
            Parameters = param;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
