/*
 * Builds a process-wide catalog of node types, theme controls, translations and web scripts by
 * reflecting over the project assemblies deployed beside the running executable. One of the two
 * load methods must run first: it loads the assemblies in parallel, scans each qualifying one into
 * the shared concurrent collections, then reads languages and translations from the
 * NORSAVANTranslations assembly and, on the server path, scripts from BOSUI. After that, the query
 * methods only read the collections. They answer which node types may sit under a tree node, check
 * parent and child compatibility, look up type information and build translation dictionaries.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Resources;
using MelviLix.Attributes;
using MelviLix.Helpers.Translations;
using MelviLix.Interfaces;
using MelviLix.NameSpace;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;
using Microsoft.Extensions.DependencyModel;

namespace MelviLix.Helpers.Namespace;

public static class NamespaceBrowser
{
    // Use concurrent collections for thread safety
    public static ConcurrentBag<NodeTypeInfo> NodeTypes { get; } = [];
    /// <summary>
    /// Filled only by LoadPlugin, for non-abstract IThemeControl types that are not marked
    /// obsolete.
    /// </summary>
    public static ConcurrentBag<ControlTypeInfo> Controls { get; } = [];
    public static ConcurrentBag<TranslationTable> Translations { get; } = [];

    /// <summary>
    /// Keyed by simple assembly name, so a name is scanned only once even if several asset paths
    /// resolve to it. The load methods index it directly, so NORSAVANTranslations, and BOSUI on the
    /// server path, must be among the loaded names or a KeyNotFoundException is thrown.
    /// </summary>
    public static ConcurrentDictionary<string, Assembly> LoadedAssemblies { get; } = [];
    /// <summary>
    /// A queue keeps the order of scripts: attribute-declared includes first, then embedded .js
    /// resources.
    /// </summary>
    public static ConcurrentQueue<WebInclude> WebIncludes { get; } = [];

    /// <summary>
    /// Null until one of the load methods has run.
    /// </summary>
    public static IReadOnlyList<CultureInfo> Languages { get; private set; }
    private static readonly object _loadLock = new();
    /// <summary>
    /// Shared by both load methods, so whichever runs first wins; a later call to the other one
    /// returns without loading BOSUI scripts or anything else.
    /// </summary>
    private static bool _isLoaded;

    /// <summary>
    /// These assemblies are kept in LoadedAssemblies and scanned even when PluginInfo does not
    /// report them as plugins, because the load methods read translations and scripts from them.
    /// </summary>
    private static readonly IReadOnlyList<string> NonPluginAssemblies = ["NORSAVANImages", "NORSAVANTranslations", "BOSUI"];

    /// <summary>
    /// A snapshot taken after all assemblies are scanned; it does not follow later additions to
    /// Controls.
    /// </summary>
    public static List<ControlTypeInfo> GeneralControls { get; private set; }

    public static void LoadNamespacesServer()
    {
        // The lock and flag together make loading happen once even when several threads call at
        // startup.
        lock (_loadLock)
        {
            if (_isLoaded) return;

            LoadAssemblies();
            // Languages must be set before LoadTranslations, which passes them on to read one
            // table per language.
            Languages = AvailableLanguages.GetAvailableLanguages(LoadedAssemblies["NORSAVANTranslations"]);
            LoadTranslations(LoadedAssemblies["NORSAVANTranslations"]);
            GetScripts(LoadedAssemblies["BOSUI"]);

            _isLoaded = true;
        }
    }

    public static void LoadNamespacesConfig()
    {
        lock (_loadLock)
        {
            if (_isLoaded) return;

            LoadAssemblies();
            Languages = AvailableLanguages.GetAvailableLanguages(LoadedAssemblies["NORSAVANTranslations"]);
            LoadTranslations(LoadedAssemblies["NORSAVANTranslations"]);


            _isLoaded = true;
        }
    }

    /// <summary>
    /// Asset paths are relative to the application, so they are resolved against the directory of
    /// this executing assembly. Parallel.ForEach runs this method for many paths at once, which is
    /// why everything it writes to is a concurrent collection.
    /// </summary>
    private static void TryLoadAssembly(string fileName)
    {
        var asmPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
        var asm = Assembly.LoadFrom(asmPath);

        var ai = new PluginInfo(asm);

        var asmName = asm.GetName().Name;
        if (asmName == null) return;
        var result = ai.IsPlugin || NonPluginAssemblies.Contains(ai.Assembly);

        // TryAdd returns false for a name that is already present, so only the first thread to add
        // a name goes on to scan it.
        if (result)
            if (LoadedAssemblies.TryAdd(asmName, asm))
                LoadPlugin(asm, ai, asmPath);
    }

    private static void LoadTranslations(Assembly asm)
    {
        try
        {
            // Expects a resource named "<assembly name>.Properties.Localization" inside the
            // assembly; any failure is logged and rethrown, which stops loading.
            var translations =
                AssemblyTranslationsHelper.GetTranslations(
                    new ResourceManager(asm.GetName().Name + ".Properties.Localization", asm), Languages);
            foreach (var translation in translations)
                Translations.Add(translation);
        }
        catch (Exception e)
        {
            Console.WriteLine($"Error loading translations. {e}");
            throw;
        }
    }

    private static void LoadAssemblies()
    {
        // Only runtime libraries of type "project" are considered, which leaves out NuGet
        // packages. The HashSet removes asset paths listed more than once. An exception thrown by
        // any path reaches the caller wrapped in an AggregateException.
        Parallel.ForEach(
            DependencyContext.Default.RuntimeLibraries
                .Where(x => x.Type == "project")
                .SelectMany(x => x.RuntimeAssemblyGroups)
                .SelectMany(x => x.AssetPaths)
                .ToHashSet(), TryLoadAssembly);

        // Must run after the parallel loop has finished, since Controls is only complete then.
        GeneralControls = Controls.Where(cti => cti.GeneralControl).ToList();
    }

    private static void LoadPlugin(Assembly asm, PluginInfo ai, string path)
    {
        try
        {
            // Records where the plugin came from and its last write time before its types are
            // scanned.
            ai.FileName = Path.GetFileName(path);
            ai.ServerPath = path;
            var fileInfo = new FileInfo(path);
            ai.CreationTime = fileInfo.LastWriteTimeUtc;
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException re)
            {
                types = re.Types;
                Console.WriteLine($"Error loading some types from {asm.GetName().Name}. {re}");
            }

            foreach (var type in types)
            {
                try
                {
                    if (type == null) continue;


                    // A single type can match both this branch and the theme-control branch below;
                    // the two checks are separate, so such a type is catalogued in both lists.
                    if (type.IsSubclassOf(typeof(NodeBase)))
                    {
                        var objInfo = new NodeTypeInfo(type);
                        var isObsolete = false;
                        // If more than one NodeInfoAttribute is present, the last one read decides
                        // both the obsolete flag and the info used.
                        foreach (var a in type.GetCustomAttributes(true))
                        {
                            var infoAttr = a as NodeInfoAttribute;
                            if (infoAttr == null) continue;
                            isObsolete = infoAttr.IsObsolete;
                            objInfo = new NodeTypeInfo(type, infoAttr);
                        }

                        if (isObsolete) continue;

                        // One setting per property: when a property carries several
                        // NodeSettingAttributes, only the last one read is kept. Ordered
                        // properties give a stable base-first order for the settings list.
                        foreach (var property in GetOrderedProperties(type))
                        {
                            var nodeSettingInfo = new NodeSettingsInfo();
                            var hasSetting = false;
                            foreach (var a in property.GetCustomAttributes(true))
                            {
                                var propertyAttribute = a as NodeSettingAttribute;
                                if (propertyAttribute == null) continue;
                                nodeSettingInfo = new NodeSettingsInfo(property.Name, propertyAttribute, property);
                                hasSetting = true;
                            }

                            if (hasSetting) objInfo.NodeSettings.Add(nodeSettingInfo);
                        }

                        // Unlike settings, every NodeValueAttribute on a property adds its own
                        // entry. A missing display name falls back to the property name.
                        foreach (var property in GetOrderedProperties(type))
                        foreach (var a in property.GetCustomAttributes(true))
                        {
                            var propertyAttribute = a as NodeValueAttribute;
                            if (propertyAttribute == null) continue;
                            if (string.IsNullOrEmpty(propertyAttribute.DisplayName))
                                propertyAttribute.DisplayName = property.Name;
                            var nodeSettingInfo = new NodeValueInfo(property.Name, propertyAttribute, property);
                            objInfo.NodeValues.Add(nodeSettingInfo);
                        }

                        // Each NodeFunctionAttribute on a public method becomes a function entry
                        // whose parameters are recorded as name and type string pairs, in
                        // declaration order.
                        foreach (var method in GetOrderedMethods(type))
                        foreach (var a in method.GetCustomAttributes(true))
                        try
                        {
                            var methodAttributes = a as NodeFunctionAttribute;
                            if (methodAttributes == null) continue;
                            if (string.IsNullOrEmpty(methodAttributes.DisplayName))
                                methodAttributes.DisplayName = method.Name;
                            var nodeFunctionInfo =
                                new NodeFunctionInfo(method.Name, methodAttributes, method);
                            var methodParameters = method.GetParameters();
                            var parameterTypeInfoList = new ParameterTypeInfo[methodParameters.Length];
                            for (var index = 0; index < methodParameters.Length; index++)
                            {
                                var t = new ParameterTypeInfo
                                {
                                    Name = methodParameters[index].Name,
                                    Type = Reflector.GetTypeString(methodParameters[index].ParameterType)
                                };
                                parameterTypeInfoList[index] = t;
                            }

                            nodeFunctionInfo.Parameters = parameterTypeInfoList;

                            objInfo.NodeFunctions.Add(nodeFunctionInfo);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error browsing type:" + type + ". " + ex);
                            throw;
                        }

                        NodeTypes.Add(objInfo);
                    }

                    // Abstract types are skipped because only concrete controls can be placed.
                    if (typeof(IThemeControl).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        var objInfo = new ControlTypeInfo(type);
                        // Types implementing IThemeControlOther are flagged as general controls
                        // and later collected into GeneralControls.
                        if (typeof(IThemeControlOther).IsAssignableFrom(type)) objInfo.GeneralControl = true;
                        objInfo.Name = type.Name;
                        // Both attribute kinds write into the same fields, so the attribute read
                        // last overwrites the other. Only ControlInfo sets Obsolete and
                        // HasTemplates.
                        foreach (var a in type.GetCustomAttributes(true))
                            switch (a)
                            {
                                case ControlInfo info:
                                    objInfo.DisplayName = info.DisplayName;
                                    objInfo.Info = info.Info;
                                    objInfo.Description = info.Description;
                                    objInfo.Obsolete = info.Obsolete;
                                    objInfo.InDevelopment = info.InDevelopment;
                                    objInfo.Icon = info.Icon;
                                    objInfo.ControlParents = info.NodeParents;
                                    objInfo.HasTemplates = info.HasTemplates;
                                    break;
                                case NodeInfoAttribute nodeInfoAttribute:
                                    objInfo.DisplayName = nodeInfoAttribute.DisplayName;
                                    objInfo.Info = nodeInfoAttribute.Info;
                                    objInfo.Description = nodeInfoAttribute.Description;
                                    objInfo.InDevelopment = nodeInfoAttribute.InDevelopment;
                                    objInfo.Icon = nodeInfoAttribute.Icon;
                                    objInfo.ControlParents = nodeInfoAttribute.NodeParents;
                                    break;
                            }

                        // Every SettingInfoAttribute on a public property becomes a setting entry,
                        // in base-first property order.
                        foreach (var pi in GetOrderedProperties(type))
                        foreach (var a in pi.GetCustomAttributes(true))
                        {
                            if (a is not SettingInfoAttribute propertyAttributes) continue;
                            var settingObjectInfo = new SettingInfoInfo(pi.Name, propertyAttributes, pi);
                            objInfo.NodeSettings.Add(settingObjectInfo);
                        }

                        if (!objInfo.Obsolete) Controls.Add(objInfo);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged with the type name and rethrown, so one bad type stops the
                    // scan of its assembly and the whole load.
                    Console.WriteLine($"Error browsing type:{type}. {ex}");
                    throw;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Error browsing type. " + e);
            throw;
        }
    }

    private static readonly ConcurrentDictionary<Type, IEnumerable<PropertyInfo>> _orderedPropertiesCache = new();

    /// <summary>
    /// Orders public properties so that those from the most distant base class come first and,
    /// within one class, follow metadata token order. Example: for C deriving from B deriving from
    /// NodeBase, the lookup holds C=0, B=1, NodeBase=2, object=3, and sorting by descending rank
    /// yields NodeBase properties, then B's, then C's. The result is cached per type, because
    /// LoadPlugin asks for the same type several times and may do so from parallel threads.
    /// </summary>
    public static IEnumerable<PropertyInfo> GetOrderedProperties(Type type)
    {
        return _orderedPropertiesCache.GetOrAdd(type, t =>
        {
            var index = 0;
            var lookup = new Dictionary<Type, int>
            {
                [t] = index++
            };

            for (var baseType = t.BaseType; baseType != null; baseType = baseType.BaseType) lookup[baseType] = index++;

            return t.GetProperties()
                .OrderByDescending(prop => lookup[prop.DeclaringType])
                .ThenBy(f => f.MetadataToken)
                .ToList();
        });
    }

    /// <summary>
    /// Same base-first ordering as GetOrderedProperties, but applied to public methods, without a
    /// cache. Methods inherited from object rank highest and come first.
    /// </summary>
    public static List<MethodInfo> GetOrderedMethods(Type type)
    {
        var index = 0;
        var lookup = new Dictionary<Type, int>();
        lookup[type] = index++;
        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
        {
            lookup[baseType] = index;
            index++;
        }

        return type.GetMethods()
            .OrderByDescending(prop => lookup[prop.DeclaringType]).ThenBy(f => f.MetadataToken).ToList();
    }

    public static bool CheckIfObjectCanBeAddedToTree(NodeHost node)
    {
        return GetAvailableSubObjects(node).Count > 0;
    }

    /// <summary>
    /// Starts with every type that names this node's exact type string as a parent. Type strings
    /// have the form "Namespace.Type, Assembly", so the EndsWith checks below test the assembly
    /// name. Example: "NORSAVANTheme.Nodes.PanelNode, NORSAVANTheme" sets browseControlTheme, which clears
    /// standardView, so in the default case only direct children are returned. The interface checks
    /// add parsers or variable controls whatever the type string is.
    /// </summary>
    public static List<NodeTypeInfo> GetAvailableSubObjects(NodeHost node)
    {
        var childs = NodeTypes.SelectMany(current => current.NodeParents,
                (current, parent) =>
                    new
                    {
                        current,
                        parent
                    })
            .Where(a => a.parent == node.NodeObject.TypeString).Select(a => a.current).ToList();
        var browseControlTasks = node.NodeObject.TypeString.EndsWith("RenriLia.Tasks");
        var browseControlTheme = node.NodeObject.TypeString.EndsWith("NORSAVANTheme");
        var browseControlGeneral = node.NodeObject.TypeString.EndsWith("NORSAVANGeneral");
        var browseVoiceRecognition = node.NodeObject.TypeString.EndsWith("NORSAVANAlexa") ||
                                     node.NodeObject.TypeString.EndsWith("NORSAVANGoogleSmartHome") ||
                                     node.NodeObject.TypeString.EndsWith("NORSAVANHomeKit");
        var standardView = !browseControlTasks && !browseControlTheme && !browseControlGeneral &&
                           !browseVoiceRecognition;
        if (node.NodeObject is IParserNode) GetAllParsers(childs);
        if (node.NodeObject is IParserNodeTag) GetAllParsers(childs);
        if (node.NodeObject is IControlNode) GetAllVariableControls(childs);
        switch (node.NodeObject.TypeString)
        {
            // The Devices folders also accept device types, beyond the task types and the two
            // panel controls.
            case "NORSAVANGeneral.DevicesFolder, NORSAVANGeneral":
            case "NORSAVANGeneral.Devices, NORSAVANGeneral":
                GetAllDevices(childs);
                GetAllTasks(childs);
                GetAllControls(childs);
                break;
            case "NORSAVANGeneral.TasksFolder, NORSAVANGeneral":
            case "NORSAVANGeneral.Tasks, NORSAVANGeneral":
                GetAllTasks(childs);
                GetAllControls(childs);
                break;
            default:
                // Standard nodes and the RenriLia.Tasks nodes are treated the same. Theme, general
                // and voice-assistant nodes fall through with only their direct children.
                if (standardView)
                {
                    GetAllTasks(childs);
                    GetAllControls(childs);
                }
                else if (browseControlTasks)
                {
                    GetAllTasks(childs);
                    GetAllControls(childs);
                }

                break;
        }

        return childs;
    }

    /// <summary>
    /// Collects types that can be children of the Tasks folder, except those in the Controls and
    /// Parsers categories. A type is added once, even if it lists the Tasks parent more than once
    /// or is already in the list.
    /// </summary>
    private static void GetAllTasks(List<NodeTypeInfo> retList)
    {
        foreach (var objInfo in NodeTypes)
        {
            if (objInfo.Category == "Controls") continue;
            if (objInfo.Category == "Parsers") continue;
            foreach (var parent in objInfo.NodeParents)
            {
                if (parent != "NORSAVANGeneral.Tasks, NORSAVANGeneral") continue;
                if (!retList.Contains(objInfo)) retList.Add(objInfo);
            }
        }
    }

    /// <summary>
    /// Parsers are found through their Tasks parent declaration, but only those in the Parsers
    /// category.
    /// </summary>
    private static void GetAllParsers(List<NodeTypeInfo> retList)
    {
        foreach (var objInfo in NodeTypes)
        {
            if (objInfo.Category != "Parsers") continue;
            foreach (var parent in objInfo.NodeParents)
            {
                if (parent != "NORSAVANGeneral.Tasks, NORSAVANGeneral") continue;
                if (!retList.Contains(objInfo)) retList.Add(objInfo);
            }
        }
    }

    /// <summary>
    /// Same Tasks-parent test as above, restricted to the Controls category.
    /// </summary>
    private static void GetAllVariableControls(List<NodeTypeInfo> retList)
    {
        foreach (var objInfo in NodeTypes)
        {
            if (objInfo.Category != "Controls") continue;
            foreach (var parent in objInfo.NodeParents)
            {
                if (parent != "NORSAVANGeneral.Tasks, NORSAVANGeneral") continue;
                if (!retList.Contains(objInfo)) retList.Add(objInfo);
            }
        }
    }

    /// <summary>
    /// No category filter applies here: every type that names the Devices folder as a parent is
    /// included.
    /// </summary>
    private static void GetAllDevices(List<NodeTypeInfo> retList)
    {
        foreach (var objInfo in NodeTypes)
            foreach (var parent in objInfo.NodeParents)
            {
                if (parent != "NORSAVANGeneral.Devices, NORSAVANGeneral") continue;
                if (!retList.Contains(objInfo)) retList.Add(objInfo);
            }
    }

    /// <summary>
    /// Appends the panel and node-control types by their type strings; a type the theme assembly
    /// did not register is left out.
    /// </summary>
    private static void GetAllControls(List<NodeTypeInfo> retList)
    {
        foreach (var nti in new[] { GetNodeTypeInfo("NORSAVANTheme.Nodes.PanelNode, NORSAVANTheme"),
                     GetNodeTypeInfo("NORSAVANTheme.Nodes.NodeControlNode, NORSAVANTheme") })
            if (nti != null) retList.Add(nti);
    }

    public static List<NodeTypeInfo> GetObjects(Type hostType)
    {
        return NodeTypes.Where(hostType.IsInstanceOfType).ToList();
    }

    /// <summary>
    /// Matches parents by exact string. A type that lists the same parent twice appears twice in
    /// the result.
    /// </summary>
    public static List<NodeTypeInfo> GetAvailableSubObjects(string parentType)
    {
        var retList = new List<NodeTypeInfo>();
        foreach (var objectInfo in NodeTypes)
        foreach (var parent in objectInfo.NodeParents)
            if (parent == parentType)
                retList.Add(objectInfo);

        return retList;
    }

    /// <summary>
    /// Only the first declared parent counts. Types that list themselves first, or are marked as in
    /// development, are left out. For Building and General the scanned list is set aside and a
    /// fixed set of folder types is returned in a fixed order.
    /// </summary>
    public static List<NodeTypeInfo> GetAvailableSubObjectsWithFirstType(string type)
    {
        var retList = new List<NodeTypeInfo>();
        foreach (var objectInfo in NodeTypes)
        {
            if (objectInfo.NodeParents.Count <= 0) continue;
            var firstType = objectInfo.NodeParents.First();
            if (firstType == type && firstType != objectInfo.Type && !objectInfo.InDevelopment)
                retList.Add(objectInfo);
        }

        switch (type)
        {
            case "NORSAVANGeneral.Building, NORSAVANGeneral":
                return
                [
                    GetNodeTypeInfo("NORSAVANGeneral.General, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Devices, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Tasks, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Themes, NORSAVANGeneral")
                ];
            case "NORSAVANGeneral.General, NORSAVANGeneral":
                return
                [
                    GetNodeTypeInfo("NORSAVANGeneral.Users, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Messaging, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Translations, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Templates, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Media, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Time, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Sun, NORSAVANGeneral"),
                    GetNodeTypeInfo("NORSAVANGeneral.Sources, NORSAVANGeneral")
                ];
        }

        return retList;
    }

    /// <summary>
    /// A control template may only go under a control type when both have the same "Type" setting;
    /// the casts make this a string value comparison, and two null settings count as equal.
    /// Otherwise compatibility means the child's type string appears among the parent's available
    /// sub-objects.
    /// </summary>
    public static bool CheckObjectCompatibility(NodeHost subNode, NodeHost parentNode)
    {
        if (subNode.NodeObject.TypeString == "NORSAVANGeneral.Template.ControlTemplate, NORSAVANGeneral" &&
            parentNode.NodeObject.TypeString == "NORSAVANGeneral.Template.ControlType, NORSAVANGeneral" &&
            (string)subNode.GetSetting("Type") != (string)parentNode.GetSetting("Type"))
            return false;
        foreach (var objectInfo in GetAvailableSubObjects(parentNode))
            if (objectInfo.Type == subNode.NodeObject.TypeString)
                return true;
        return false;
    }


    /// <summary>
    /// The type must be catalogued, or the lookup returns null and the member access throws. A node
    /// supports controls when it has its own control entries or when any of its values or functions
    /// names controls.
    /// </summary>
    public static bool ObjectSupportsControls(string objectType)
    {
        var objectInfo = GetNodeTypeInfo(objectType);
        if (objectInfo.NodeControls.Any())
            return true;
        if (objectInfo.NodeValues.Any(ctrl => !string.IsNullOrEmpty(ctrl.Controls)))
            return true;
        if (objectInfo.NodeFunctions.Any(ctrl => !string.IsNullOrEmpty(ctrl.Controls)))
            return true;
        return false;
    }

    public static bool ObjectSupportsControlType(string objectType, string uiType)
    {
        var objectInfo = GetNodeTypeInfo(objectType);
        return objectInfo.SupportsControlType(uiType);
    }

    /// <summary>
    /// Both lookups compare the full type string and return the first match, or null when there is
    /// none.
    /// </summary>
    public static ControlTypeInfo GetControlTypeInfo(string type)
    {
        return Controls.FirstOrDefault(objectInfo => objectInfo.Type == type);
    }

    public static NodeTypeInfo GetNodeTypeInfo(string type)
    {
        return NodeTypes.FirstOrDefault(objectInfo => objectInfo.Type == type);
    }

    /// <summary>
    /// English item names serve as the keys, so every language yields the same key set. Example:
    /// for culture de-DE the table for "de" is looked up; if it exists, each English name is passed
    /// to its Translate method, otherwise the English text is used. With no English table the
    /// result is empty. SingleOrDefault throws if two tables share a language code, and
    /// ToDictionary throws on a repeated item name.
    /// </summary>
    public static Dictionary<string, string> GetTranslations(CultureInfo userCulture)
    {
        Dictionary<string, string> retTranslations = new();
        var defLang = Translations.SingleOrDefault(x => x.Language == "en");
        var lang = Translations.SingleOrDefault(x => x.Language == userCulture.TwoLetterISOLanguageName);
        if (defLang is not null)
        {
            if (lang is not null)
            {
                retTranslations =
                    defLang.Items.ToDictionary(item => item.Name, item => lang.Translate(item.Name, defLang));
            }
            else
            {
                retTranslations =
                    defLang.Items.ToDictionary(item => item.Name, item => item.Text);
            }
        }

        return retTranslations;
    }

    /// <summary>
    /// Called only on the server path. Includes declared through AssemblyWebScript attributes are
    /// queued first. Embedded resources ending in ".js" are then queued unless a queued include
    /// already has the same path, so a script already listed by an attribute is not queued a second
    /// time.
    /// </summary>
    private static void GetScripts(Assembly assembly)
    {
        try
        {
            var scriptsAttrs = assembly.GetCustomAttributes(typeof(AssemblyWebScript), false);
            if (scriptsAttrs.Length > 0)
            {
                foreach (AssemblyWebScript includesAttr in scriptsAttrs)
                    WebIncludes.Enqueue(new WebInclude(assembly, includesAttr.Includes));
            }


            // The check scans the whole queue for each resource, which also covers scripts queued
            // from an earlier call.
            foreach (var script in assembly.GetManifestResourceNames().Where(x => x.EndsWith(".js")))
                if (WebIncludes.FirstOrDefault(x => x.Path == script) is null)
                    WebIncludes.Enqueue(new WebInclude(assembly, script));
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }
}
