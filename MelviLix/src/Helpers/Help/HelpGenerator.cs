/*
 * Builds complete HTML help pages from node and control type metadata and returns each page as one
 * string. Both public builders start the same way: an html head that inlines a stylesheet read
 * from an embedded assembly resource, then a banner table with icon, name and info text. The node
 * page then adds settings, values, functions and controls sections, each only when it has at least
 * one row to show, and finally appends extra HTML fetched over HTTP. The control page adds a
 * description and its settings. The private helpers turn setting lists into per-category tables
 * and put functions in name order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using MelviLix.Helpers.Namespace;
using MelviLix.NameSpace;
using MelviLix.Node.Attributes;

namespace MelviLix.Helpers.Help
{
    public static class HelpGenerator
    {
        #region Public

        /// <summary>
        /// Builds the full help page for a node type. The settings, values, functions and controls
        /// sections sit in a fixed order inside a NodeInfo div, and the remotely fetched custom
        /// HTML follows after that div. A node with nothing visible yields only the head, the
        /// banner and an empty div.
        /// </summary>
        public static string GenerateHelpString(NodeTypeInfo nodeTypeInfo)
        {
            string helpHtml = string.Empty;

            #region Generate header

            helpHtml += "<html>";
            // The resource name must match the embedded stylesheet exactly; if the resource is
            // missing, GetManifestResourceStream returns null and the StreamReader constructor
            // throws ArgumentNullException. Because this is a using declaration, the reader is
            // disposed at the end of the method rather than at the end of the braces below.
            using var htmlStyleReader = new StreamReader(typeof(NamespaceBrowser).Assembly.GetManifestResourceStream("MelviLix.Resources.htmlhelp.css"));
            {
                string htmlStyle = htmlStyleReader.ReadToEnd();
                // The X-UA-Compatible meta tag asks Internet Explorer rendering engines to use
                // IE10 document mode instead of an older compatibility mode.
                helpHtml += "<head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=10\" /><style type=\"text/css\">";
                helpHtml += htmlStyle;
                helpHtml += "</style></head><body>";
            };

            #endregion

            #region Node Info

            helpHtml += "<table width=\"100%\"><tr><td width=\"70px\"><img border=\"0\" src=\"" + nodeTypeInfo.IconPath + "\" width=\"64px\" height=\"64px\"></td>" +
                        "<td><h1>" + nodeTypeInfo.DisplayName + "</h1><p>" + nodeTypeInfo.Info + "</p></td></tr></table>";

            #endregion


            helpHtml += "<div class=\"NodeInfo\">";

            #region Properties

            var nodeSettings = nodeTypeInfo.NodeSettings;
            // SortPInfos returns an empty string when every setting is hidden, so no Settings
            // heading is written in that case.
            helpHtml += SortPInfos(nodeSettings);

            #endregion

            #region Values

            List<NodeValueInfo> nodeValues = nodeTypeInfo.NodeValues;

            // valuesCount counts only non-hidden values. The table string is built regardless and
            // is dropped below if the count stays zero; for example, four values that are all
            // hidden leave the count at 0 and produce no Values section.
            int valuesCount = 0;
            string valueDescription = "<table border=\"1\" width=\"100%\"><thead><tr><th>Value</th><th>Descriptions</th><th>Task input</th><th>Task output</th><th>Available User Interfaces</th></tr></thead><tbody>";

            foreach (NodeValueInfo valueInfo in nodeValues)
            {
                bool valueTaskReadable = valueInfo.ValueTaskReadable;
                bool valueTaskWritable = valueInfo.ValueTaskWritable;
                // The control lookup runs for every value, hidden or not; a null result leaves the
                // last column of that row empty.
                var controlInfo = NamespaceBrowser.GetControlTypeInfo(valueInfo.Controls);

                if (!valueInfo.Hidden)
                {
                    valuesCount++;
                    valueDescription += "<tr><td>" + valueInfo.DisplayName + "</td>";
                    if (!string.IsNullOrEmpty(valueInfo.Description))
                    {
                        valueDescription += "<td>" + valueInfo.Description + "</td>";
                    }
                    else
                    {
                        valueDescription += "<td>&nbsp;</td>";
                    }
                    // Readable values get an X under Task input and writable ones an X under Task
                    // output; a value can be marked in both columns, one or neither.
                    if (valueTaskReadable)
                    {
                        valueDescription += "<td>X</td>";
                    }
                    else
                    {
                        valueDescription += "<td>&nbsp;</td>";
                    }
                    if (valueTaskWritable)
                    {
                        valueDescription += "<td>X</td>";
                    }
                    else
                    {
                        valueDescription += "<td>&nbsp;</td>";
                    }
                    if (controlInfo != null)
                    {
                        valueDescription += "<td>";
                        // This link passes the control's Type as a path query parameter, while the
                        // Controls section below passes it as a name parameter.
                        valueDescription += "<a href='Help?path=" + controlInfo.Type + "'><img border=\"0\" src=\"" + controlInfo.IconPath + "\" align=\"ABSMIDDLE\" width=\"32px\" height=\"32px\">" + controlInfo.Name + "</a><br>";
                        valueDescription += "</td></tr>";
                    }
                    else
                    {
                        valueDescription += "<td></td></tr>";
                    }
                }
            }

            valueDescription += "</tbody></table>";

            if (valuesCount != 0)
            {
                helpHtml += "<p class=\"NodeInfoTitle\"><b>Values</b></p>" + valueDescription;
            }

            #endregion

            #region Functions

            // Functions are listed from a copy sorted by ordinal name, and only those with
            // FunctionTaskRun set become rows; functionsCount decides whether the section appears
            // at all.
            List<NodeFunctionInfo> functionInfos = SortMInfos(nodeTypeInfo.NodeFunctions);

            string functionDescription = "<table border=\"1\" width=\"100%\"><thead><tr><th>Function</th><th>Descriptions</th></tr></thead><tbody>";

            int functionsCount = 0;
            foreach (NodeFunctionInfo functionInfo in functionInfos)
            {
                if (functionInfo.FunctionTaskRun)
                {
                    functionDescription += "<tr><td>" + functionInfo.DisplayName + "</td>";
                    functionsCount++;
                    if (!string.IsNullOrEmpty(functionInfo.Description))
                    {
                        functionDescription += "<td>" + functionInfo.Description + "</td>";
                    }
                    else
                    {
                        functionDescription += "<td>&nbsp;</td>";
                    }
                }
            }

            functionDescription += "</tbody></table>";

            if (functionsCount != 0)
            {
                helpHtml += "<p class=\"NodeInfoTitle\"><b>Functions</b></p>" + functionDescription;
            }
            #endregion

            #region Available Controls

            // Each control row shows the icon, a help link keyed by the control's Type, and its
            // Info text.
            List<ControlTypeInfo> availableControls = nodeTypeInfo.GetAvailableControls();
            if (availableControls.Count > 0)
            {
                helpHtml += "<p class=\"NodeInfoTitle\"><b>Controls</b></p>";
                helpHtml += "<table border=\"1\" width=\"100%\"><thead><tr><th>Icon</th><th>Name</th><th>Description</th></tr></thead><tbody>";
                foreach (ControlTypeInfo controlTypeInfo in availableControls)
                {
                    helpHtml += "<tr><td><img border=\"0\" src=\"" + controlTypeInfo.IconPath + "\" align=\"ABSMIDDLE\" width=\"38px\" height=\"38px\">" + "</td><td><a href='Help?name=" + controlTypeInfo.Type + "'>" + controlTypeInfo.Name + "</a></td><td>" + controlTypeInfo.Info + "</td></tr>";
                }
                helpHtml += "</tbody></table>";
            }

            #endregion

          
            helpHtml += "</div>";
            
      

            #region Custom Info

            // Custom info is best effort. The node's Type string is resolved with Type.GetType,
            // and its full name is appended to BridgeUrl.Url plus a fixed path segment to form the
            // request address. Type.GetType returns null for a name it cannot resolve, which makes
            // type.FullName throw; that error and any network failure are caught and ignored, and
            // the page built so far is returned.
            try
            {
                using WebClient client = new WebClient();
                var type = Type.GetType(nodeTypeInfo.Type);

              
                using Stream stream = client.OpenRead(BridgeUrl.Url + "NORSAVAN/TypeHelp/" + type.FullName);
                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);


                    // The response body is appended as StreamReader decodes it, UTF-8 by default
                    // with byte-order-mark detection. The closing html tag is added only on this
                    // path.
                    helpHtml += reader.ReadToEnd();
                    helpHtml += "</html>";
                }
               
            }
            catch (Exception)
            {

            }
         
            #endregion

            return helpHtml;
        }

        /// <summary>
        /// Builds the help page for a control type: the shared head and banner, a Description
        /// heading and paragraph only when Description is non-empty, then its settings tables via
        /// SortPInfos2. Unlike the node page, it makes no network request and always closes body
        /// and html.
        /// </summary>
        public static string GenerateControlHelpString(ControlTypeInfo controlTypeInfo)
        {
            string helpHtml = string.Empty;

            #region Generate header

            helpHtml += "<html>";
            // Here the reader uses a using statement, so it is disposed as soon as the braces end.
            using (var htmlStyleReader = new StreamReader(typeof(NamespaceBrowser).Assembly.GetManifestResourceStream("MelviLix.Resources.htmlhelp.css")))
            {
                string htmlStyle = htmlStyleReader.ReadToEnd();
                helpHtml += "<head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=10\" /><style type=\"text/css\">";
                helpHtml += htmlStyle;
                helpHtml += "</style></head><body>";
            };

            #endregion

            #region Node Info

            helpHtml += "<table width=\"100%\"><tr><td width=\"70px\"><img border=\"0\" src=\"" + controlTypeInfo.IconPath + "\" width=\"64px\" height=\"64px\"></td>" +
                        "<td><h1>" + controlTypeInfo.Name + "</h1><p>" + controlTypeInfo.Info + "</p></td></tr></table>";
            #endregion

            #region Description

            if (!string.IsNullOrEmpty(controlTypeInfo.Description))
            {
                helpHtml += "<h2>" + "Description" + "</h2>";

                helpHtml += "<p>" + controlTypeInfo.Description + "</p>";
            }
            #endregion

            #region Properties

            var nodeSettings = controlTypeInfo.NodeSettings;
            helpHtml += SortPInfos2(nodeSettings);

            #endregion
            helpHtml += "</body></html>";

            return helpHtml;
        }

        #endregion

        #region Private

        /// <summary>
        /// Builds the settings tables, grouped and sorted by category.
        /// </summary>
        /// <param name="inputArray">List of NodeSettingsInfo</param>
        /// <returns>string</returns>
        private static string SortPInfos(List<NodeSettingsInfo> inputArray)
        {
            string newHtml = string.Empty;
            // Outer keys are categories, kept sorted by the SortedDictionary's default string
            // comparer, and each inner dictionary maps a setting Name to its info. A null Category
            // makes ContainsKey throw ArgumentNullException, and two visible settings with the
            // same Name in one category make Add throw ArgumentException.
            SortedDictionary<string, Dictionary<string, NodeSettingsInfo>> sortedArray = new SortedDictionary<string, Dictionary<string, NodeSettingsInfo>>();
            foreach (NodeSettingsInfo nodeSettingsInfo in inputArray)
            {
                string category = nodeSettingsInfo.Category;
                string name = nodeSettingsInfo.Name;
                // Hidden settings are skipped before grouping, so a category whose settings are
                // all hidden gets no table.
                if (!nodeSettingsInfo.Hidden)
                {

                    if (sortedArray.ContainsKey(category))
                    {
                        sortedArray[category].Add(name, nodeSettingsInfo);
                    }
                    else
                    {
                        Dictionary<string, NodeSettingsInfo> newCategory = new Dictionary<string, NodeSettingsInfo> { { name, nodeSettingsInfo } };
                        sortedArray.Add(category, newCategory);
                    }

                }
            }

            if (sortedArray.Count > 0)
            {
                newHtml += "<p class=\"NodeInfoTitle\">" + "Settings" + "</p>";

                int index = 0;
                foreach (KeyValuePair<string, Dictionary<string, NodeSettingsInfo>> pair in sortedArray)
                {
                    newHtml += "<table border=\"1\" width=\"100%\"><thead><tr><th colspan=\"2\">" + pair.Key + "</th></tr></thead><tbody>";
                    // Rows follow the inner Dictionary's enumeration order, not a sort by name.
                    foreach (KeyValuePair<string, NodeSettingsInfo> valuePair in pair.Value)
                    {
                        newHtml += "<tr><td>" + valuePair.Value.DisplayName + "</td><td>" + valuePair.Value.Description + "</tr>";
                    }
                    newHtml += "</tbody></table>";
                    // A line break separates consecutive tables, but none follows the last one:
                    // with three categories, index 0 and index 1 pass this check and index 2 does
                    // not.
                    if (index < sortedArray.Count - 1)
                    {
                        newHtml += "<br>";
                    }
                    index++;
                }


            }

            return newHtml;
        }
        /// <summary>
        /// Builds the settings tables, grouped and sorted by category.
        /// </summary>
        /// <param name="inputArray">List of SettingInfoInfo</param>
        /// <returns>string</returns>
        private static string SortPInfos2(List<MelviLix.Object.Attributes.SettingInfoInfo> inputArray)
        {
            string newHtml = string.Empty;
            // Uses the same grouping and rendering as SortPInfos, applied to SettingInfoInfo
            // items, so the same null-category and duplicate-name rules hold.
            SortedDictionary<string, Dictionary<string, MelviLix.Object.Attributes.SettingInfoInfo>> sortedArray = new SortedDictionary<string, Dictionary<string, MelviLix.Object.Attributes.SettingInfoInfo>>();
            foreach (MelviLix.Object.Attributes.SettingInfoInfo nodeSettingsInfo in inputArray)
            {
                string category = nodeSettingsInfo.Category;
                string name = nodeSettingsInfo.Name;
                if (!nodeSettingsInfo.Hidden)
                {

                    if (sortedArray.ContainsKey(category))
                    {
                        sortedArray[category].Add(name, nodeSettingsInfo);
                    }
                    else
                    {
                        Dictionary<string, MelviLix.Object.Attributes.SettingInfoInfo> newCategory = new Dictionary<string, MelviLix.Object.Attributes.SettingInfoInfo> { { name, nodeSettingsInfo } };
                        sortedArray.Add(category, newCategory);
                    }

                }
            }

            if (sortedArray.Count > 0)
            {
                newHtml += "<p class=\"NodeInfoTitle\">" + "Settings" + "</p>";

                int index = 0;
                foreach (KeyValuePair<string, Dictionary<string, MelviLix.Object.Attributes.SettingInfoInfo>> pair in sortedArray)
                {
                    newHtml += "<table border=\"1\" width=\"100%\"><thead><tr><th colspan=\"2\">" + pair.Key + "</th></tr></thead><tbody>";
                    foreach (KeyValuePair<string, MelviLix.Object.Attributes.SettingInfoInfo> valuePair in pair.Value)
                    {
                        newHtml += "<tr><td>" + valuePair.Value.DisplayName + "</td><td>" + valuePair.Value.Description + "</tr>";
                    }
                    newHtml += "</tbody></table>";
                    if (index < sortedArray.Count - 1)
                    {
                        newHtml += "<br>";
                    }
                    index++;
                }


            }

            return newHtml;
        }
        /// <summary>
        /// Returns a copy of the functions sorted by Name.
        /// </summary>
        /// <param name="inputArray">List of NodeFunctionInfo</param>
        /// <returns>List of NodeFunctionInfo</returns>
        private static List<NodeFunctionInfo> SortMInfos(List<NodeFunctionInfo> inputArray)
        {
            // Sorting a new list leaves the caller's list order unchanged, though the elements
            // themselves are shared.
            List<NodeFunctionInfo> tempList = new List<NodeFunctionInfo>(inputArray);
            // Ordinal comparison orders by character code, so uppercase initials sort before
            // lowercase ones: "Zeta" comes before "alpha". A null Name sorts before any non-null
            // name.
            tempList.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));


            return tempList;
        }

        #endregion
    }
}
