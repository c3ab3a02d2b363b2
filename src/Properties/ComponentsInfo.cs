/*
 * Describes the plugin library to Grasshopper with a fixed identifier, icon, name, description,
 * author and license, while the version is read at runtime from the executing assembly.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;

namespace IOComponents.Properties
{
	public class ComponentsInfo : GH_AssemblyInfo
	{
		public override Guid Id => new Guid("{7A7A8997-4A5F-4C82-AFC9-47652450EB3A}");
		public override Bitmap Icon => IOComponents.Properties.Resources.IOLibrary_24x24;

		public override string Name => "IO Components";
		public override string Description => "Provides components for file reading, writing, import & export";
		public override string AuthorName => "Northwind Software";
		public override string AuthorContact => "https://forum.northwind.example/c/grasshopper/";
		public override GH_LibraryLicense License => GH_LibraryLicense.opensource;

		/// <summary>
		/// Taken from the built assembly's own version stamp, so it changes with each build's
		/// assembly version and needs no manual edit here.
		/// </summary>
		public override string Version => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}
}
