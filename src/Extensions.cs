/*
 * Provides shared settings and helpers for Grasshopper components: category and subcategory names,
 * a localization folder path, lookups that rebuild a path from names found on disk, and extension
 * methods that replace a persistent parameter's stored data. The default-value helpers clear the
 * parameter's data first, cast foreign values to the parameter's goo type through CastFrom, and
 * throw InvalidCastException when a cast fails. They return the same parameter, so calls can be
 * chained.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using IOComponents.Properties;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace IOComponents
{
    static class ModuleOptions
    {
        internal const GH_Exposure WipExposure = (GH_Exposure)(-1);

        public static string RoamingSupportLocalizationFolder
        {
            get
            {
                // The Localization folder sits under Rhino's data folder and is named after the
                // culture. For example, a language identifier of 1033 gives a path ending in
                // Localization\en-US.
                string directory = Rhino.ApplicationSettings.FileSettings.GetDataFolder(true);
                CultureInfo culture = new CultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
                return Path.Combine(directory, "Localization", culture.Name);
            }
        }

        /// <summary>
        /// Recurses up to the root, which has no parent and is upper-cased. Each level below is
        /// then looked up among its parent's subdirectories and the first match is taken, so names
        /// come back as the file system reports them. A directory that does not exist leaves the
        /// lookup empty, and indexing [0] throws IndexOutOfRangeException.
        /// </summary>
        public static DirectoryInfo GetFullPath(this DirectoryInfo dirInfo)
        {
            var dirInfoParent = dirInfo.Parent;
            if (dirInfoParent is null) { return new DirectoryInfo(dirInfo.FullName.ToUpperInvariant()); }
            return dirInfoParent.GetFullPath().GetDirectories(dirInfo.Name)[0];
        }

        public static FileInfo GetFullPath(this FileInfo fileInfo)
        {
            // Resolves the containing directory first, then looks the file up within it by name.
            return fileInfo.Directory.GetFullPath().GetFiles(fileInfo.Name)[0];
        }

        internal static string ParamsCategory = "Rhino";
        internal static string ComponentsCategory = "Rhino";
        //parameters
        internal static string DocumentSubcategory = "Document";
        internal static string ContentSubcategory = "Content";
        internal static string ModelSubcategory = "Model";
        internal static string DraftingSubcategory = "Drafting";
        internal static string AnnotationsSubcategory = "Annotations";
        internal static string RenderSubcategory = "Render";
        /// <summary>
        /// Scene and Materials share the Render subcategory, so their parameters appear together.
        /// </summary>
        internal static string SceneSubcategory = "Render";
        internal static string MaterialsSubcategory = "Render";
        internal static string ViewportsSubcategory = "Viewports";
        internal static string ObjectsSubcategory = "Objects";
        //components
        internal static string ObjectDisplayAttributes = "Objects";
        internal static string ObjectDraftingAttributes = "Objects";
        internal static string ObjectRenderAttributes = "Objects";
        internal static string ObjectVisibilityAttributes = "Objects";



    }


    public static class GH_PersistentParamExtension
    {
        internal static GH_PersistentParam<T> SetEmptyValue<T>(this GH_PersistentParam<T> param) where T : class, IGH_Goo
        {
            param.PersistentData.Clear();
            // Leaves a single empty branch at {0}, so the parameter has a path but no items.
            param.PersistentData.EnsurePath(0);
            return param;
        }

        internal static GH_PersistentParam<T> SetDefaultValue<T>(this GH_PersistentParam<T> param, T value) where T : class, IGH_Goo
        {
            param.PersistentData.Clear();
            param.PersistentData.Append(value);
            return param;
        }

        public static GH_PersistentParam<T> SetDefaultValue<T>(this GH_PersistentParam<T> param, object value) where T : class, IGH_Goo, new()
        {
            // A value that is already T is used as is; anything else goes through a fresh T's
            // CastFrom.
            if(!(value is T goo))
            {
                goo = new T();
                var flag = goo.CastFrom(value);
                if (!flag) { throw new InvalidCastException(); }
            }

            param.PersistentData.Clear();
            param.PersistentData.Append(goo);
            return param;
        }
        
        public static GH_PersistentParam<T> SetDefaultValue<T>(this GH_PersistentParam<T> param, IGH_Goo value) where T : class, IGH_Goo
        {
            // Unlike the object overload, no conversion is attempted, so a goo of any other type
            // throws.
            if (!(value is T goo))
            {
                throw new InvalidCastException();
            }
            else
            {
                param.PersistentData.Clear();
                param.PersistentData.Append(goo);
            }
            return param;
        }

        public static GH_PersistentParam<T> SetDefaultValues<T>(this GH_PersistentParam<T> param, params object[] value) where T : class, IGH_Goo, new()
        {
            // Select is lazy, so each cast runs while AppendRange enumerates, after Clear has
            // already emptied the data.
            var casted = value.Select(x => {
                if(!(x is T goo))
                {
                    goo = new T();
                    var flag = goo.CastFrom(x);
                    if (!flag) { throw new InvalidCastException(); }
                }
                return goo;
            });

            param.PersistentData.Clear();
            param.PersistentData.AppendRange(casted);
            return param;
        }
    }
}
