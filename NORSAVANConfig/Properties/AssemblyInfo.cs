using System.Reflection;

// GlobalVariables/AssemblyInfo read these: the title is shown, Trademark\Description is the data folder.
[assembly: AssemblyTitle("norsaVan Config")]
[assembly: AssemblyDescription("NORSAVANConfig")]
[assembly: AssemblyCompany("RenriLia")]
[assembly: AssemblyProduct("norsaVan Config")]
[assembly: AssemblyTrademark("RenriLia")]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("2.0.0.0")]
