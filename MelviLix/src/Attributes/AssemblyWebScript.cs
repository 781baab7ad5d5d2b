/*
 * Names one resource to include per attribute; AllowMultiple lets one assembly carry several.
 */
using System;

namespace MelviLix.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class AssemblyWebScript : Attribute
    {
        public string Includes = "";

        public AssemblyWebScript(string resource)
        {
            Includes = resource;
        }
    }
}
