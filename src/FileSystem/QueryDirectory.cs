using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Params;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.FileSystem
{
	/// <summary>
	/// Grasshopper component that lists subfolders and files under a directory, optionally limited
	/// by depth and name patterns, and can re-expire itself when a watched directory changes.
	/// </summary>
	public class QueryDirectory : ZuiComponent
	{
		private class ButtonAttributes : ExpireButtonAttributes
		{
			public ButtonAttributes(QueryDirectory owner) : base(owner)
			{

			}

			protected override string DisplayText => "Query";

			/// <summary>
			/// The manual Query button is shown only when file events do not already drive updates
			/// and at least one output besides Directory is present.
			/// </summary>
			protected override bool Visible => !((Owner as QueryDirectory)?.IsSynchronized ?? false) && (Owner.Params.Output.Count > 1);
		}

		private static readonly ParamDefinition[] inputs;
		private static readonly ParamDefinition[] outputs;

		/// <summary>
		/// Keyed by full directory path, case-insensitively, so components resolving to the same
		/// folder share one watcher; lock this dictionary before reading or changing it, since
		/// watcher events arrive on other threads.
		/// </summary>
		private static readonly Dictionary<string, (FileSystemWatcher Target, HashSet<QueryDirectory> Components)> FileSystemWatchers;
		
		public override Guid ComponentGuid => new Guid("{546298C8-BCB4-4FC9-8BA9-E793FCE3E8E5}");
		public override GH_Exposure Exposure => GH_Exposure.septenary | GH_Exposure.obscure;
		protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryFileSystem");

		// This is a tweak to the expected behaviour of query directory.
		// The user may prefer to have all trees to be lists (like Wires)
		// and get all sub-directories/files together in a flat list.
		private bool GraftByDirectory = true;

		public QueryDirectory() : base("Query Directory", "Directory", 
			"Query on the file system under the specified directory path.", 
			ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
		{ }

		protected override ParamDefinition[] Inputs => inputs;
		protected override ParamDefinition[] Outputs => outputs;

		private Param_FilePath DirectoryParam
		{
			get
			{
				var index = Params.IndexOfInputParam("Directory");
				if (index >= 0)
				{
					if (Params.Input[index] is Param_FilePath param)
					{
						return param;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Synchronized means the Directory input expires on file events; only then are watchers
		/// attached and change notifications acted on.
		/// </summary>
		private bool IsSynchronized => DirectoryParam?.ExpireOnFileEvent ?? false;

		static QueryDirectory()
		{
			{
				var defaults = new List<ParamDefinition>()
				{
					new ParamDefinition(new Param_FilePath()
					{
						Name = "Directory",
						NickName = "D",
						Description = "A file system directory path."+Environment.NewLine+"Relative paths are solved on the Grasshopper document directory."
					}),
					new ParamDefinition(new Param_Integer()
					{
						Name = "Max Depth",
						NickName = "M",
						Description = "Maximum query depth inside the input Directory.",
						Optional = true
					}, ParamRelevance.Primary),
					new ParamDefinition(new Param_MatchText()
					{
						Name = "Name",
						NickName = "N",
						Description = "A name pattern used to filter results."+Environment.NewLine+"Right-click on this parameter to set the matching method.",
						Optional = true
					}, ParamRelevance.Primary)
				};

				inputs = defaults.ToArray();
			}

			{
				var defaults = new List<ParamDefinition>()
				{
					new ParamDefinition(new Param_FilePath()
					{
						Name = "Directory",
						NickName = "D",
						Description = "The absolute file system directory path",
						DataMapping = GH_DataMapping.Graft
					}),
					new ParamDefinition(new Param_FilePath()
					{
						Name = "Directories",
						NickName = "S",
						Description = "The resultant list of available subdirectories",
						Access = GH_ParamAccess.tree
					}, ParamRelevance.Primary),
					new ParamDefinition(new Param_FilePath()
					{
						Name = "Files",
						NickName = "F",
						Description = "The resultant list of available files",
						Access = GH_ParamAccess.tree
					}, ParamRelevance.Primary)
				};

				outputs = defaults.ToArray();
			}

			FileSystemWatchers = new Dictionary<string, (FileSystemWatcher, HashSet<QueryDirectory>)>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Runs on a watcher thread: components are gathered under the lock, but the expiring is
		/// done later inside a scheduled solution on each document.
		/// </summary>
		private static void OnDirectoryChanged(FileSystemWatcher target, string path)
		{
			var pings = new Dictionary<GH_Document, List<QueryDirectory>>();
			lock (FileSystemWatchers)
			{
				if (FileSystemWatchers.TryGetValue(target.Path, out var value))
				{
					var components = value.Components;
					foreach (var component in components)
					{
						var document = component.OnPingDocument();
						if (document != null)
						{
							if (!pings.TryGetValue(document, out var records))
								pings.Add(document, records = new List<QueryDirectory>());

							records.Add(component);
						}
					}
				}
			}

			foreach (var document in pings)
			{
				// The 800 ms delay lets a burst of file events fold into one solution; the
				// component state is checked again here because it may have changed since the
				// event fired.
				document.Key.ScheduleSolution(800, doc =>
				{
					foreach (var component in document.Value)
					{
						if (component.Locked || !component.IsSynchronized)
						{
							continue;
						}

						var obsolete = StringComparer.OrdinalIgnoreCase.Equals(path.TrimEnd(Path.DirectorySeparatorChar), target.Path.TrimEnd(Path.DirectorySeparatorChar));

						var index = component.Params.IndexOfOutputParam("Files");
						// A component expires only when the changed path equals the watched directory
						// or one of its current Files or Directories results, so changes to items that
						// were never listed are ignored; new items are reported by their parent folder.
						if (!obsolete && index >= 0)
						{
							obsolete |= component.Params.Output[index].VolatileData.AllData(true)
								.OfType<GH_String>().Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Value, path));
						}

						index = component.Params.IndexOfOutputParam("Directories");
						if (!obsolete && index >= 0)
						{
							obsolete |= component.Params.Output[index].VolatileData.AllData(true)
								.OfType<GH_String>().Any(x => StringComparer.OrdinalIgnoreCase.Equals(x.Value, path));
						}

						if (obsolete)
							component.ExpireSolution(false);
					}
				});
			}
		}

		/// <summary>
		/// Locked or unsynchronized components get no watcher, so no file events reach them.
		/// </summary>
		protected static void AddWatcher(QueryDirectory component)
		{
			if (component.Locked)
			{
				return;
			}

			if (!component.IsSynchronized)
			{
				return;
			}

			lock (FileSystemWatchers)
			{
				// Get existing directories from Grasshopper
				var directories = component.DirectoryParam.VolatileData.AllData(true);
				// Watchers are keyed by the solved full path, so two inputs that spell the same
				// folder differently still share one watcher.
				foreach (GH_String directory in directories)
				{
					// Resolve their valid, fully qualified paths (not much relevant for the query part, but 
					// will be needed to group existing FileSystemWatchers by documents)
					if (component.SolveDirectory(directory.Value) is DirectoryInfo solved)
					{
						// Attempt to retrieve an existing FileSystemWatcher
						if (!FileSystemWatchers.TryGetValue(solved.FullName, out var watchers))
						{
							// Otherwise create and store a new one
							watchers = (new FileSystemWatcher(solved.FullName), new HashSet<QueryDirectory>());

							watchers.Target.Changed += Target_Changed;
							watchers.Target.Created += Target_Changed;
							watchers.Target.Deleted += Target_Changed;
							watchers.Target.Renamed += Target_Renamed;
							watchers.Target.IncludeSubdirectories = true;

							FileSystemWatchers.Add(solved.FullName, watchers);

							void Target_Changed(object sender, FileSystemEventArgs e)
							{
								OnDirectoryChanged(sender as FileSystemWatcher, e.ChangeType == WatcherChangeTypes.Created ? Path.GetDirectoryName(e.FullPath) : e.FullPath);
							}
							void Target_Renamed(object sender, RenamedEventArgs e)
							{
								// For a rename the old path is reported, because that is the one
								// that can still appear in the previous results.
								OnDirectoryChanged(sender as FileSystemWatcher, e.OldFullPath);
							}
						}

						// Bind the component as a watcher
						if (watchers.Components.Add(component) && !watchers.Target.EnableRaisingEvents)
						{
							try
							{
								watchers.Target.EnableRaisingEvents = true;
							}
							catch
							{
								// Initialisation might fail silently...
							}
						}
					}
				}
			}
		}

		protected static void RemoveWatcher(QueryDirectory component)
		{
			lock (FileSystemWatchers)
			{
				foreach (var pair in FileSystemWatchers.Values)
				{
					// Watchers are never removed from the dictionary; a watcher left with no
					// components only stops raising events and can be switched back on by
					// AddWatcher.
					if (pair.Components.Remove(component))
					{
						if (pair.Components.Count == 0)
						{
							pair.Target.EnableRaisingEvents = false;
						}
					}
				}
			}
		}

		public override void AddedToDocument(GH_Document document)
		{
			base.AddedToDocument(document);
			// A restored document takes the stored setting; a new instance reads false here, even
			// though the field starts out true.
			GraftByDirectory = GetValue("GraftByDirectory", false);

			DirectoryParam.ObjectChanged += DirectoryParam_ObjectChanged;
		}

		private void DirectoryParam_ObjectChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
		{
			// Watchers are rebound only when the input's sources change, which can switch
			// synchronization on or off.
			if (e.Type == GH_ObjectEventType.Sources)
			{
				if (IsSynchronized)
				{
					AddWatcher(this);
				}
				else
				{
					RemoveWatcher(this);
				}
			}
		}

		public override void RemovedFromDocument(GH_Document document)
		{
			base.RemovedFromDocument(document);

			// Unbind from this event
			RemoveWatcher(this);
		}

		public override void ClearData()
		{
			// Unbinds before clearing and rebinds in CollectData, so watchers always follow the
			// directories that feed the current solution.
			RemoveWatcher(this);
			base.ClearData();
		}

		public override void CollectData()
		{
			base.CollectData();

			AddWatcher(this);
		}

		protected override void BeforeSolveInstance()
		{
			base.BeforeSolveInstance();
			Message = GraftByDirectory ? "Grafted" : string.Empty;
		}

		#region (private) Solution
		/// <summary>
		/// Returns null, after adding a runtime message, when the path cannot be resolved, names a
		/// file, or does not exist.
		/// </summary>
		private DirectoryInfo SolveDirectory(string path)
		{
			// We cannot be solving '%TEMP%' as is...
			path = Environment.ExpandEnvironmentVariables(path);

			if (!GH_FilePathUtils.IsFullyQualifiedPath(path))
			{
				var owner = OnPingDocument();
				if ((owner != null) && !string.IsNullOrEmpty(owner.FilePath))
				{
					// Example: "data" with a document saved at C:\p\a.gh resolves to C:\p\data.
					path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(owner.FilePath), path));
				}
				else
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Grasshopper document was still not saved.");
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to solve '{path}'.");

					return null;
				}
			}

			try
			{
				var directory = new DirectoryInfo(path);
				if (!directory.Exists)
				{
					// If the root does not exist, but is a valid file path, it means we targeted a file and not a directory
					var file = new FileInfo(path);
					if (file.Exists)
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Path '{path}' is not a directory.");
						return null;
					}

					// Otherwise report a warning; this can also happen with a completely non existing directory
					else if (!directory.Exists)
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Path '{path}' doesn't exist.");
						return null;
					}
				}

				// Return the normalized full path component
				return ModuleOptions.GetFullPath(directory);
			}
			catch (Exception exc)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, exc.Message);
			}

			return null;
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			if (!TryGetData<string>(DA, "Directory", out var directory)) return;
			if (!TryGetData<int>(DA, "Max Depth", out int? depth)) return;
			if (!TryGetData<string>(DA, "Name", out var patternsData)) return;

			var directoryIndex = Params.IndexOfOutputParam("Directory");
			var directoriesIndex = Params.IndexOfOutputParam("Directories");
			var filesIndex = Params.IndexOfOutputParam("Files");

			// There is nothing to solve for
			if ((directoryIndex < 0) && (directoriesIndex < 0) && (filesIndex < 0))
			{
				return;
			}

			// In 'graft' mode, data should look like Wires' Files/Directories output
			var folders = (GraftByDirectory || directoriesIndex < 0) ? null : new List<GH_String>();
			var foldersTree = (!GraftByDirectory || directoriesIndex < 0) ? null : new GH_Structure<GH_String>();

			var files = (GraftByDirectory || filesIndex < 0) ? null : new List<GH_String>();
			var filesTree = (!GraftByDirectory || filesIndex < 0) ? null : new GH_Structure<GH_String>();

			// Each non-empty line of Name is a separate pattern, and an item is kept if it matches
			// any of them.
			var patterns = patternsData?.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			var patternParam = Params.IndexOfInputParam("Name") switch
			{
				< 0 => null,
				var index => Params.Input[index] as Param_MatchText
			};

			bool filter(FileSystemInfo item) => (patterns == null) || patterns.Any(pat =>
				 patternParam?.MatchText(item.Name, pat, true, System.Globalization.CultureInfo.InvariantCulture) ?? true);

			// Ensure the depth is not null, otherwise we could/might loop forever...
			depth ??= 0;
			if (depth < 0)
			{
				return;
			}

			// Resolve the relative directory towards a full qualified path
			var itemDirectory = SolveDirectory(directory);
			if (itemDirectory != null)
			{
				// Store the normalized the directory path
				if (directoryIndex >= 0)
				{
					// Always ends with a separator, e.g. C:\p\data becomes C:\p\data\.
					DA.SetData(directoryIndex, itemDirectory.FullName.EndsWith($"{Path.DirectorySeparatorChar}")
						? $"{itemDirectory.FullName}"
						: $"{itemDirectory.FullName}{Path.DirectorySeparatorChar}");
				}

				// Get the directory(-ies) part (if any requested)
				if ((directoriesIndex >= 0) || (filesIndex >= 0))
				{
					// The tree branch starts at the solve path of the Directories output plus the
					// current item index; push and pop below add and remove one element per
					// subfolder level.
					var data_path = DA.ParameterTargetPath(directoryIndex + 1).AppendElement(DA.ParameterTargetIndex(directoryIndex + 1));

					// Prepare a query generator
					IEnumerator<FileSystemInfo> queryGenerator;
					if (GraftByDirectory)
					{
						// Stops early when Escape is pressed, so the results stay partial.
						queryGenerator = EnumerableExtensions.TakeWhileIsNotEscapeKeyDown(Enumerate(
							itemDirectory, depth.Value, filter,
							(c, i) => data_path = data_path.AppendElement(i),
							(c) => data_path = data_path.CullElement()), this).GetEnumerator();

						while (queryGenerator.MoveNext())
						{
							var item = queryGenerator.Current;
							if (item is DirectoryInfo di)
							{
								foldersTree?.Append(new GH_String(item.FullName), data_path);
							}
							else if (item is FileInfo fi)
							{
								filesTree?.Append(new GH_String(item.FullName), data_path);
							}
						}
					}
					else
					{
						queryGenerator = EnumerableExtensions.TakeWhileIsNotEscapeKeyDown(Enumerate(itemDirectory, depth.Value, filter), this).GetEnumerator();

						while (queryGenerator.MoveNext())
						{
							var item = queryGenerator.Current;
							if (item is DirectoryInfo di)
							{
								folders?.Add(new GH_String(item.FullName));
							}
							else if (item is FileInfo fi)
							{
								files?.Add(new GH_String(item.FullName));
							}
						}
					}
				}

			}
			else
			{
				if (directoryIndex >= 0)
				{
					DA.SetData(directoryIndex, null);
				}
			}

			if (GraftByDirectory)
			{
				if (directoriesIndex >= 0)
				{
					DA.SetDataTree(directoriesIndex, foldersTree);
				}
				if (filesIndex >= 0)
				{
					DA.SetDataTree(filesIndex, filesTree);
				}
			}
			else
			{
				if (directoriesIndex >= 0)
				{
					DA.SetDataList(directoriesIndex, folders);
				}
				if (filesIndex >= 0)
				{
					DA.SetDataList(filesIndex, files);
				}
			}
		}

		// We cannot easily reuse DirectoryExtension.EnumerateFileSystemTree because we need to handle security exceptions
		private IEnumerable<FileSystemInfo> Enumerate(DirectoryInfo directory, int nesting, Predicate<FileSystemInfo> filter, Action<DirectoryInfo, int> push = null, Action<DirectoryInfo> pop = null)
		{
			IEnumerable<FileSystemInfo> items;
			try
			{
				items = directory.EnumerateFileSystemInfos("*");
			}
			catch (Exception exc)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, exc.Message);
				yield break;
			}

			var index = 0;
			foreach (var item in items)
			{
				// In order to access these properties, we need to capture security exceptions; 
				// otherwise we won't be able to ignore this subdirectory (and the solution will fail)
				try
				{
					var attributes = item.Attributes;
					// Ignore folders & files whose name starts with a '.' like ".git", ".DS_Store" and Co...
					if (item.Name.StartsWith("."))
					{
						continue;
					}
					// Ignore also Hidden items, as they could require elevated Administrator privileges
					if (attributes.HasFlag(FileAttributes.Hidden))
					{
						continue;
					}
					// We also have to ignore System items...
					if (attributes.HasFlag(FileAttributes.System))
					{
						continue;
					}
				}
				catch (Exception exc)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, exc.Message);
					continue;
				}

				// Is the current item matching the expected filters?
				if (filter(item))
				{
					yield return item;
				}

				// Bind the depth to a maximum
				if (nesting > 0)
				{
					// Go recursive... To the next directory level
					if (item is DirectoryInfo subDirectory)
					{
						// The index counts only subfolders that are descended into, so sibling
						// branches get consecutive numbers.
						push?.Invoke(subDirectory, index++);
						foreach (var subItem in Enumerate(subDirectory, (nesting - 1), filter, push, pop))
							yield return subItem;
						pop?.Invoke(subDirectory);
					}
				}
			}
		}
		#endregion

		public override void CreateAttributes()
		{
			m_attributes = new ButtonAttributes(this);
		}

		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			base.AppendAdditionalComponentMenuItems(menu);

			Menu_AppendSeparator(menu);

			Menu_AppendItem(menu, "Graft by directory", new EventHandler(Menu_GraftByDirectory), true, GraftByDirectory);
		}

		private void Menu_GraftByDirectory(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem item)
			{
				if (GraftByDirectory)
				{
					RecordUndoEvent("Unset: Graft by directory");
					GraftByDirectory = false;
				}
				else
				{
					RecordUndoEvent("Set: Graft by directory");
					GraftByDirectory = true;
				}

				SetValue("GraftByDirectory", GraftByDirectory);

				// Old results are cleared because the output shape changes between tree and list.
				ClearData();
				ExpireDownStreamObjects();
				ExpireSolution(true);
			}
		}
	}
}
