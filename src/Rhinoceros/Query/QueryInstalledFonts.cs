/*
 * Lists the fonts installed on the system that match a set of optional filters: a family name
 * pattern, weight, style and stretch codes, and symbol, single-stroke and engraving flags.
 * RegisterInputParams gives each of the three integer inputs named values, with 0 meaning Any.
 * SolveInstance reads each input only when it holds data and otherwise leaves its nullable
 * variable null. It then filters ModelFont.InstalledFonts in one query, where a null or 0 value
 * turns that test off.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryInstalledFonts : GH_Component
    {
        #region properties

        public override Guid ComponentGuid => new Guid("{c6d7093d-90a1-4cad-9533-c066222b322b}");
        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("QueryFonts");

        #endregion



        #region constructors

        public QueryInstalledFonts() : base("Query Installed Fonts", "Fonts", "Query for all available fonts", ModuleOptions.ComponentsCategory, "Annotations") { }

        #endregion



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_MatchText
            {
                Name = "Font Family",
                NickName = "Ff",
                Description = "An optional font family name to filter. A wildcard (*) input will return all available fonts."
            });
            // Optional, so an unconnected input leaves familyName null in SolveInstance.
            pManager[0].Optional = true;

            // The default 4 is the value named Regular below, so by default only regular-weight
            // fonts are returned.
            pManager.AddIntegerParameter("Font Weight", "W", "An optional font weight value to filter.", GH_ParamAccess.item, 4);
            pManager[1].Optional = true;
            // AddIntegerParameter has just appended this parameter at index 1, so the check finds
            // it and the named values can be attached.
            if (Params.Input[1] is Param_Integer i)
            {
                i.ClearNamedValues();
                i.AddNamedValue("Any", 0);
                i.AddNamedValue("Thin", 1);
                i.AddNamedValue("Ultralight", 2);
                i.AddNamedValue("Light", 3);
                i.AddNamedValue("Regular", 4);
                i.AddNamedValue("Medium", 5);
                i.AddNamedValue("Semibold", 6);
                i.AddNamedValue("Bold", 7);
                i.AddNamedValue("Ultrabold", 8);
                i.AddNamedValue("Heavy", 9);
            }

            // The default 1 is Upright, so italic and oblique fonts are left out unless this
            // changes.
            pManager.AddIntegerParameter("Font Style", "S", "An optional font style value to filter.", GH_ParamAccess.item, 1);
            pManager[2].Optional = true;
            if (Params.Input[2] is Param_Integer j)
            {
                j.ClearNamedValues();
                j.AddNamedValue("Any", 0);
                j.AddNamedValue("Upright", 1);
                j.AddNamedValue("Italic", 2);
                j.AddNamedValue("Oblique", 3);
            }

            // The default 5 is Medium, the middle of the nine stretch codes.
            pManager.AddIntegerParameter("Font Stretch", "St", "An optional font stretch value to filter.", GH_ParamAccess.item, 5);
            pManager[3].Optional = true;
            if (Params.Input[3] is Param_Integer k)
            {
                k.ClearNamedValues();
                k.AddNamedValue("Any", 0);
                k.AddNamedValue("Ultracondensed", 1);
                k.AddNamedValue("Extracondensed", 2);
                k.AddNamedValue("Condensed", 3);
                k.AddNamedValue("Semicondensed", 4);
                k.AddNamedValue("Medium", 5);
                k.AddNamedValue("Semiexpanded", 6);
                k.AddNamedValue("Expanded", 7);
                k.AddNamedValue("Extraexpanded", 8);
                k.AddNamedValue("Ultraexpanded", 9);
            }

            // Defaults to false, so symbol fonts are left out unless this input is set to true.
            pManager.AddBooleanParameter("Symbol", "Sy", string.Empty, GH_ParamAccess.item, false);
            pManager[4].Optional = true;

            // No default here or for Engraving: with no data these flags stay null and neither
            // filter applies.
            pManager.AddBooleanParameter("Single Stroke", "Ss", string.Empty, GH_ParamAccess.item);
            pManager[5].Optional = true;

            pManager.AddBooleanParameter("Engraving", "E", string.Empty, GH_ParamAccess.item);
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModelFont(), "Font", "F", "The resultant list of available fonts", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string familyName = null;
            // Each input is read only if it carries data; an empty input leaves its variable null,
            // which switches that criterion off. A failed read stops the solution with no output.
            if (!Params.Input[0].VolatileData.IsEmpty && !DA.GetData(0, ref familyName))
                return;

            int? weight = null;
            if (!Params.Input[1].VolatileData.IsEmpty && !DA.GetData(1, ref weight))
                return;

            int? style = null;
            if (!Params.Input[2].VolatileData.IsEmpty && !DA.GetData(2, ref style))
                return;

            int? stretch = null;
            if (!Params.Input[3].VolatileData.IsEmpty && !DA.GetData(3, ref stretch))
                return;

            bool? isSymbol = null;
            if (!Params.Input[4].VolatileData.IsEmpty && !DA.GetData(4, ref isSymbol))
                return;

            bool? isSingleStroke = null;
            if (!Params.Input[5].VolatileData.IsEmpty && !DA.GetData(5, ref isSingleStroke))
                return;

            bool? isEngraving = null;
            if (!Params.Input[6].VolatileData.IsEmpty && !DA.GetData(6, ref isEngraving))
                return;

            var param = Params.Input[0] as Param_MatchText;
            // With every default in place (weight 4, style 1, stretch 5, symbol false, the last
            // two null), the query keeps fonts that are Regular, Upright, Medium and not symbol
            // fonts, whose family passes MatchText, of any single-stroke or engraving kind. Each
            // integer filter is cast to byte before comparing, keeping only its low 8 bits. A
            // weight of 260 therefore compares as 4.
            DA.SetDataList(0,
                from x in ModelFont.InstalledFonts
                where param.MatchText(x.Value.FamilyName, familyName, true, CultureInfo.InvariantCulture)
                   && (!weight.HasValue || weight == 0 || (int)x.Value.Weight == (byte)weight.Value)
                   && (!style.HasValue || style == 0 || (int)x.Value.Style == (byte)style.Value)
                   && (!stretch.HasValue || stretch == 0 || (int)x.Value.Stretch == (byte)stretch.Value)
                   && (!isSymbol.HasValue || x.Value.IsSymbolFont == isSymbol.Value)
                   && (!isSingleStroke.HasValue || x.Value.IsSingleStrokeFont == isSingleStroke.Value)
                   && (!isEngraving.HasValue || x.Value.IsEngravingFont == isEngraving.Value)
                select x
            );
        }
    }
}
