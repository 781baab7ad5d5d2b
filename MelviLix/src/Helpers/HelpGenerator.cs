/*
 * Builds HTML help pages for node types and control types. Each page inlines an embedded
 * stylesheet, then adds a header table with icon, name and info. A node page continues with
 * category-grouped settings from SortPInfos, visible values, task-runnable functions ordered by
 * SortMInfos, and available controls. It then appends HTML fetched from a web page keyed by the
 * type's full name. A control page shows its description and settings grouped by SortPInfos2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using MelviLix.Node;
using MelviLix.Node.Attributes;
using MelviLix.NameSpace;
using MelviLix.Helpers.Namespace;
using MelviLix.Object.Attributes;

namespace MelviLix.Helpers
{
	public static class HelpGenerator
	{
        public static string GenerateHelpString(NodeTypeInfo nodeTypeInfo)
        {
            string html = string.Empty;
            html += "<html>";
            
            // The stylesheet comes from the resources of the assembly that holds NamespaceBrowser
            // and is placed inline in the head.
            using (StreamReader stream = new StreamReader((typeof(NamespaceBrowser).Assembly).GetManifestResourceStream("MelviLix.Resources.htmlhelp.css")))
            {
                string css = stream.ReadToEnd();
            
                // The X-UA-Compatible meta tag asks Internet Explorer-based hosts to render in
                // IE10 mode.
                html += "<head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=10\" /><style type=\"text/css\">";
                html += css;
                html += "</style></head><body>";
            }

            html += "<table width=\"100%\"><tr><td width=\"70px\"><img border=\"0\" src=\"" + nodeTypeInfo.IconPath + "\" width=\"64px\" height=\"64px\"></td><td><h1>" + nodeTypeInfo.DisplayName + "</h1><p>" + nodeTypeInfo.Info + "</p></td></tr></table>";
            
            html += "<div class=\"NodeInfo\">";

            List<NodeSettingsInfo> Settings = nodeTypeInfo.NodeSettings;
            // The settings section comes first, before values, functions and controls.
            html += SortPInfos(Settings);

            List<NodeValueInfo> NodeValues = nodeTypeInfo.NodeValues;
            // i counts the visible values. The Values heading and table are added only when it is
            // nonzero, even though the table string is always built.
            int i = 0;

            string HTMLStr = "<table border=\"1\" width=\"100%\"><thead><tr><th>Value</th><th>Descriptions</th><th>Task input</th><th>Task output</th><th>Available User Interfaces</th></tr></thead><tbody>";
            foreach (NodeValueInfo value in NodeValues)
            {
                // These flags and the control lookup are read for every value, including hidden
                // ones that are then skipped.
                bool ValueTaskReadable = value.Attribute.ValueTaskReadable;
                bool ValueTaskWritable = value.Attribute.ValueTaskWritable;

                ControlTypeInfo controlTypeInfo = NamespaceBrowser.GetControlTypeInfo(value.Controls);
                
                if (!value.Attribute.Hidden)
                {
                    i++;
                    HTMLStr = HTMLStr + "<tr><td>" + value.DisplayName + "</td>";

                    if (!string.IsNullOrEmpty(value.Attribute.Description))
                        HTMLStr = HTMLStr + "<td>" + value.Attribute.Description + "</td>";
                    else
                        HTMLStr = HTMLStr + "<td>&nbsp;</td>";

                    if (ValueTaskReadable)
                        HTMLStr = HTMLStr + "<td>X</td>";
                    else
                        HTMLStr = HTMLStr + "<td>&nbsp;</td>";

                    if (ValueTaskWritable)
                        HTMLStr = HTMLStr + "<td>X</td>";
                    else
                        HTMLStr = HTMLStr + "<td>&nbsp;</td>";

                    // The value's control is linked with the "Help?path=" query, while the
                    // Controls table further down links with "Help?name=".
                    if (controlTypeInfo != null)
                    {
                        HTMLStr = HTMLStr + "<td>";

                        HTMLStr = HTMLStr + "<a href='Help?path=" + controlTypeInfo.Type + "'>";
                        HTMLStr = HTMLStr + "<img border=\"0\" src=\"" + controlTypeInfo.IconPath + "\" align=\"ABSMIDDLE\" width=\"32px\" height=\"32px\">";
                        HTMLStr = HTMLStr + controlTypeInfo.Name + "</a><br>";
                        HTMLStr = HTMLStr + "</td></tr>";
                    }
                    else
                        HTMLStr = HTMLStr + "<td></td></tr>";
                }
            }

            HTMLStr = HTMLStr + "</tbody></table>";

            if (i != 0)
                html = html + "<p class=\"NodeInfoTitle\"><b>Values</b></p>" + HTMLStr;



            // Functions are ordered by Name, not DisplayName, using ordinal comparison, so "Zeta"
            // sorts before "alpha" because uppercase letters have lower character codes.
            List<NodeFunctionInfo> NodeFunctions = SortMInfos(nodeTypeInfo.NodeFunctions);
            HTMLStr = "<table border=\"1\" width=\"100%\"><thead><tr><th>Function</th><th>Descriptions</th></tr></thead><tbody>";
            int j = 0;
            foreach (NodeFunctionInfo value in NodeFunctions)
            {
                // Only functions with FunctionTaskRun set are listed, and j counts them so that an
                // empty table is left out.
                if (value.FunctionTaskRun)
                {
                    HTMLStr = HTMLStr + "<tr><td>" + value.DisplayName + "</td>";

                    j++;

                    if (!string.IsNullOrEmpty(value.Description))
                        HTMLStr = HTMLStr + "<td>" + value.Description + "</td>";
                    else
                        HTMLStr = HTMLStr + "<td>&nbsp;</td>";
                }
            }

            HTMLStr = HTMLStr + "</tbody></table>";

            if (j != 0)
                html = html + "<p class=\"NodeInfoTitle\"><b>Functions</b></p>" + HTMLStr;


            List<ControlTypeInfo> controlInfo = nodeTypeInfo.GetAvailableControls();

            // The Controls section appears only when the node type reports at least one available
            // control.
            if (controlInfo.Count > 0)
            {
                html += "<p class=\"NodeInfoTitle\"><b>Controls</b></p>";

                html += "<table border=\"1\" width=\"100%\"><thead><tr><th>Icon</th><th>Name</th><th>Description</th></tr></thead><tbody>";
                foreach (ControlTypeInfo info in controlInfo)
                {
                    html = html + "<tr><td><img border=\"0\" src=\"" + info.IconPath + "\" align=\"ABSMIDDLE\" width=\"38px\" height=\"38px\"></td><td><a href='Help?name=" + info.Type + "'>" + info.Name + "</a></td><td>" + info.Info + "</td></tr>";
                }
                html += "</tbody></table>";
            }

            html += "</div>";

            // Any failure while fetching the remote help is swallowed, and the page is returned
            // without it. This includes a type name that Type.GetType cannot resolve, which leaves
            // type null.
            try
            {
                using (WebClient wClient = new WebClient())
                {
                    Type type = Type.GetType(nodeTypeInfo.Type);

                    // The URL is WebsiteUrl followed by "NORSAVAN/TypeHelp/" and the type's full
                    // name.
                    using (Stream stream = wClient.OpenRead(NORSAVANUrls.WebsiteUrl+"NORSAVAN/TypeHelp/" + type.FullName))
                    {
                        // The closing html tag is added only after remote content was read.
                        if (stream is not null)
                        {
                            StreamReader sr = new StreamReader(stream);
                            html += sr.ReadToEnd();
                            html += "</html>";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return html;
        }

        /// <summary>
        /// Builds the help page for a control type. It uses the same stylesheet and header layout
        /// as the node page, adds an optional Description section and grouped settings, then closes
        /// the body and html tags.
        /// </summary>
        public static string GenerateControlHelpString(ControlTypeInfo controlTypeInfo)
        {
            string html = string.Empty;
            html += "<html>";

            using (StreamReader stream = new StreamReader((typeof(NamespaceBrowser).Assembly).GetManifestResourceStream("MelviLix.Resources.htmlhelp.css")))
            {
                string css = stream.ReadToEnd();

                html += "<head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=10\" /><style type=\"text/css\">";
                html += css;
                html += "</style></head><body>";
            }

            html += "<table width=\"100%\"><tr><td width=\"70px\"><img border=\"0\" src=\"" + controlTypeInfo.IconPath + "\" width=\"64px\" height=\"64px\"></td><td><h1>" + controlTypeInfo.Name + "</h1><p>" + controlTypeInfo.Info + "</p></td></tr></table>";


            // The Description heading appears only when the control has a non-empty description.
            if (!string.IsNullOrEmpty(controlTypeInfo.Description))
            {
                html += "<h2>Description</h2>";
                html = html + "<p>" + controlTypeInfo.Description + "</p>";
            }

            List<SettingInfoInfo> Settings = controlTypeInfo.NodeSettings;
            html += SortPInfos2(Settings);


            html += "</body></html>";
            return html;
        }

        /// <summary>
        /// Sort PInfo array by Category and then displayname
        /// </summary>
        /// <param name="inputArray"></param>
        /// <returns></returns>
        private static string SortPInfos(List<NodeSettingsInfo> inputArray)
        {
            string html = string.Empty;

            // The SortedDictionary puts categories in sorted key order. Rows within a category sit
            // in a plain Dictionary, which does not sort them by name.
            var result = new SortedDictionary<string, Dictionary<string, NodeSettingsInfo>>();  

            foreach (NodeSettingsInfo value in inputArray)
            {
                string category = value.Attribute.Category;
                string displayname = value.Name;

                // Hidden settings are skipped, so a category whose settings are all hidden gets no
                // table.
                if (!value.Attribute.Hidden)
                {
                    // Two visible settings with the same Name in one category make Add throw an
                    // ArgumentException. A null category makes the SortedDictionary throw.
                    if (result.ContainsKey(category))
                        result[category].Add(displayname, value);
                    else 
                    {
                        Dictionary<string, NodeSettingsInfo> array = new Dictionary<string, NodeSettingsInfo>();
                        array.Add(displayname, value);
                        result.Add(category, array);
                    }
                }
            }

            if (result.Count > 0)
            {
                html += "<p class=\"NodeInfoTitle\">Settings</p>";

                int j = 0;

                foreach (KeyValuePair<string, Dictionary<string, NodeSettingsInfo>> pairs in result)
                {
                    html = html + "<table border=\"1\" width=\"100%\"><thead><tr><th colspan=\"2\">" + pairs.Key + "</th></tr></thead><tbody>";

                    foreach (KeyValuePair<string, NodeSettingsInfo> pair in pairs.Value)
                    {
                        // Rows are keyed by Name but display the attribute's DisplayName and
                        // Description.
                        html = html + "<tr><td>" + pair.Value.Attribute.DisplayName + "</td><td>" + pair.Value.Attribute.Description + "</tr>";
                    }
                    html += "</tbody></table>";

                    // A break goes between category tables but not after the last one: with three
                    // categories, j values 0 and 1 add one and j=2 does not.
                    if (j < result.Count - 1)
                        html += "<br>";

                    j++;
                }
            }
            return html;
        }

        /// <summary>
        /// Sort PInfo array by Category and then displayname
        /// </summary>
        /// <param name="inputArray"></param>
        /// <returns></returns>
        private static string SortPInfos2(List<SettingInfoInfo> inputArray)
        {
            string html = string.Empty;

            // Same grouping as SortPInfos, but Category, Hidden, DisplayName and Description are
            // read straight from each SettingInfoInfo.
            var result = new SortedDictionary<string, Dictionary<string, SettingInfoInfo>>();

            foreach (SettingInfoInfo value in inputArray)
            {
                string category = value.Category;
                string displayname = value.Name;

                if (!value.Hidden)
                {
                    // A duplicate Name within a category again throws, from Dictionary.Add.
                    if (result.ContainsKey(category))
                        result[category].Add(displayname, value);
                    else
                    {
                        Dictionary<string, SettingInfoInfo> array = new Dictionary<string, SettingInfoInfo>();
                        array.Add(displayname, value);
                        result.Add(category, array);
                    }
                }
            }

            if (result.Count > 0)
            {
                html += "<p class=\"NodeInfoTitle\">Settings</p>";

                int j = 0;

                foreach (KeyValuePair<string, Dictionary<string, SettingInfoInfo>> pairs in result)
                {
                    html = html + "<table border=\"1\" width=\"100%\"><thead><tr><th colspan=\"2\">" + pairs.Key + "</th></tr></thead><tbody>";

                    foreach (KeyValuePair<string, SettingInfoInfo> pair in pairs.Value)
                    {
                        html = html + "<tr><td>" + pair.Value.DisplayName + "</td><td>" + pair.Value.Description + "</tr>";
                    }
                    html += "</tbody></table>";

                    // As in SortPInfos, only tables before the last category are followed by a
                    // break.
                    if (j < result.Count - 1)
                        html += "<br>";

                    j++;
                }
            }
            return html;
        }

        private static List<NodeFunctionInfo> SortMInfos(List<NodeFunctionInfo> inputArray)
        {
            // The list is copied into a new list before sorting, so the caller's list keeps its
            // order.
            List<NodeFunctionInfo> workArray = inputArray;

            int size = workArray.Count;
            List<NodeFunctionInfo> newArray = new List<NodeFunctionInfo>(size);
            // SetCount gives the new list size elements up front, so AsSpan exposes slots that the
            // span copy can fill.
            CollectionsMarshal.SetCount(newArray, size);

            Span<NodeFunctionInfo> newArraySpan = CollectionsMarshal.AsSpan(newArray);

            int newArrayIndex = 0;

            var workArraySpan = CollectionsMarshal.AsSpan(workArray);
            workArraySpan.CopyTo(newArraySpan.Slice(newArrayIndex, workArraySpan.Length));
            newArrayIndex += workArraySpan.Length;

            var finalArray = newArray;
            // The sort is in place on the copy, ordinal by Name. finalArray refers to the same
            // list.
            newArray.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));

            return finalArray;
        }
	}
}
