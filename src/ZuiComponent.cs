/*
 * Components whose parameters come from static definition arrays. A new component registers twins
 * of the Binding and Primary definitions. The context menu and the variable-parameter interface
 * can then add or remove the others, each at the position its definition order gives it. Inputs
 * and outputs are looked up by name in Params at each call, so the subclass's solve code works
 * whatever set is shown. A dictionary of persistent values is saved with the shown parameter
 * names. Read rebuilds the shown set from those names before the base reads, then restores the
 * values and calls ValuesChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace IOComponents
{
  /// <summary>
  /// Base of the plug-in's components: the parameters come from static definitions, and each
  /// definition's relevance decides whether a new component shows it and whether the user may add
  /// or remove it. Data is read and written by parameter name, so a parameter that is not shown
  /// reads as absent and is not written.
  /// </summary>
  public abstract class ZuiComponent : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// The order is significant: ShownByDefault compares with &lt;=, so only Binding and Primary
    /// appear on a new component, and Binding parameters can neither be removed nor toggled from
    /// the menu.
    /// </summary>
    public enum ParamRelevance { Binding, Primary, Secondary, Tertiary, Occasional }

    /// <summary>
    /// Pairs a template parameter with its relevance and a free tag; the code here registers only
    /// twins of the template, never the template itself.
    /// </summary>
    public class ParamDefinition
    {
      public ParamDefinition(IGH_Param param, ParamRelevance rel = ParamRelevance.Binding, object tag = null)
      {
        Param = param;
        Relevance = rel;
        Tag = tag;
      }

      public IGH_Param Param { get; }
      public ParamRelevance Relevance { get; }
      public object Tag { get; }
    }

    /// <summary>
    /// Keyed by the names passed to SetValue; only bool, int, double and string entries are written
    /// by Write.
    /// </summary>
    readonly Dictionary<string, object> values = new Dictionary<string, object>();

    protected ZuiComponent(string name, string nickname, string description, string category, string subcategory)
      : base(name, nickname, description, category, subcategory) { }

    /// <summary>
    /// The array order fixes the order of shown parameters; names should be unique, since every
    /// lookup by name takes the first match.
    /// </summary>
    protected abstract ParamDefinition[] Inputs { get; }
    protected abstract ParamDefinition[] Outputs { get; }

    static bool ShownByDefault(ParamDefinition definition) => definition.Relevance <= ParamRelevance.Primary;

    protected override void RegisterInputParams(GH_InputParamManager manager)
    {
      foreach (var definition in Inputs.Where(ShownByDefault)) manager.AddParameter(CreateTwin(definition.Param));
    }

    protected override void RegisterOutputParams(GH_OutputParamManager manager)
    {
      foreach (var definition in Outputs.Where(ShownByDefault)) manager.AddParameter(CreateTwin(definition.Param));
    }

    /// <summary>A new parameter like the given one, since the definitions are shared by every instance.</summary>
    protected static IGH_Param CreateTwin(IGH_Param param) => param.CreateTwin();

    /// <summary>
    /// Gives -1 when no definition has the name; Candidate and CanRemoveParameter depend on that.
    /// </summary>
    protected static int IndexOf(ParamDefinition[] definitions, string name) => Array.FindIndex(definitions, x => x.Param.Name == name);

    /// <summary>
    /// Null both when no shown parameter has the name and when the one found is not a T.
    /// </summary>
    protected static T Input<T>(GH_ComponentParamServer server, string name) where T : class, IGH_Param => server.Input.FirstOrDefault(x => x.Name == name) as T;
    protected static T Output<T>(GH_ComponentParamServer server, string name) where T : class, IGH_Param => server.Output.FirstOrDefault(x => x.Name == name) as T;

    #region Data
    /// <summary>
    /// For example, AnyHasValue(null, 3) is true and AnyHasValue(null, null) is false.
    /// </summary>
    protected static bool AnyHasValue(params object[] values) => values.Any(x => x != null);

    /// <summary>
    /// Converts the goo to T (or to the T of a nullable T): the value itself, the goo, the goo's
    /// own conversions, a new goo of kind T taking it, and integers to enums.
    /// </summary>
    static bool TryConvert<T>(IGH_Goo goo, out T value)
    {
      value = default;
      if (goo is null) return false;
      // The goo itself is accepted first, so asking for IGH_Goo or the goo's own type never
      // converts.
      if (goo is T same) { value = same; return true; }
      // For T = int? the conversions below aim at int, and the boxed int unboxes to int? at the
      // end.
      var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
      object result = null;
      // Tried in order; the first conversion that produces a non-null object wins.
      if (type.IsInstanceOfType(goo.ScriptVariable())) result = goo.ScriptVariable();
      else if (CastTo(goo, type, out var cast)) result = cast;
      else if (type.IsEnum) { if (goo.CastTo(out int number)) result = Enum.ToObject(type, number); }
      else if (typeof(IGH_Goo).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null)
      {
        // The constructor check above guarantees a public parameterless constructor, so this
        // cannot fail for lack of one.
        var target = (IGH_Goo)Activator.CreateInstance(type);
        if (target.CastFrom(goo)) result = target;
      }
      // A conversion that produces null counts as failure, so T is never set to a converted null.
      if (result is null) return false;
      value = (T)result;
      return true;
    }

    /// <summary>
    /// Reflection is needed because the target type is only known at run time; Invoke writes the
    /// out argument back into arguments[0].
    /// </summary>
    static bool CastTo(IGH_Goo goo, Type type, out object value)
    {
      var arguments = new object[] { null };
      var cast = typeof(IGH_Goo).GetMethod(nameof(IGH_Goo.CastTo)).MakeGenericMethod(type);
      var ok = (bool)cast.Invoke(goo, arguments);
      value = arguments[0];
      return ok && value != null;
    }

    /// <summary>
    /// The return value says whether solving may go on, and found says whether a usable goo was
    /// read. A hidden input gives true and not found. An empty or unreadable input gives true only
    /// if it is optional.
    /// </summary>
    bool TryGetGoo(IGH_DataAccess DA, string name, out IGH_Goo goo, out bool found)
    {
      goo = null;
      found = false;
      var index = Params.IndexOfInputParam(name);
      if (index < 0) return true;
      var param = Params.Input[index];
      // No data on the parameter at all, so the optional flag alone decides.
      if (param.VolatileDataCount == 0) return param.Optional;
      found = DA.GetData(index, ref goo) && goo != null;
      return found || param.Optional;
    }

    /// <summary>
    /// Three outcomes: false to stop; true and not found for a hidden or optional empty input; true
    /// and found with a converted value. Only a failed conversion adds an error message here.
    /// </summary>
    bool TryGetValue<T>(IGH_DataAccess DA, string name, out T value, out bool found)
    {
      value = default;
      if (!TryGetGoo(DA, name, out var goo, out found)) return false;
      if (!found) return true;
      if (TryConvert(goo, out value)) return true;
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name} on '{name}'.");
      return false;
    }

    /// <summary>
    /// False means the solution should stop: a required input without data, or data that does not
    /// convert. An input that is not shown, or optional and empty, gives true and no value.
    /// </summary>
    protected bool TryGetData<T>(IGH_DataAccess DA, string name, out T value) where T : class => TryGetValue(DA, name, out value, out _);

    protected bool TryGetData<T>(IGH_DataAccess DA, string name, out T? value) where T : struct
    {
      var ok = TryGetValue(DA, name, out T result, out var found);
      // Not found maps to null rather than default(T), so a hidden input reads as null and not as
      // 0.
      value = ok && found ? result : (T?)null;
      return ok;
    }

    /// <summary>
    /// The list stays null for a hidden input and for an optional input without data; a required
    /// input without data gives false.
    /// </summary>
    bool TryGetGooList(IGH_DataAccess DA, string name, out List<IGH_Goo> list)
    {
      list = null;
      var index = Params.IndexOfInputParam(name);
      if (index < 0) return true;
      var param = Params.Input[index];
      if (param.VolatileDataCount == 0) return param.Optional;
      list = new List<IGH_Goo>();
      DA.GetDataList(index, list);
      return true;
    }

    /// <summary>Like TryGetData for a list input: null where the input is not shown or empty.</summary>
    protected bool TryGetDataList<T>(IGH_DataAccess DA, string name, out T[] values)
    {
      values = null;
      if (!TryGetGooList(DA, name, out var list)) return false;
      if (list is null) return true;
      var result = new T[list.Count];
      for (int i = 0; i < list.Count; i++)
      {
        // Null items keep default(T) at their index, so positions still match the input list.
        if (list[i] is null) continue;
        // A single item that does not convert fails the whole list, and values stays null.
        if (!TryConvert(list[i], out result[i]))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {list[i].TypeName} to {typeof(T).Name} on '{name}'.");
          return false;
        }
      }
      values = result;
      return true;
    }

    /// <summary>Reads a list input; items that do not convert read as default.</summary>
    protected bool GetDataList<T>(IGH_DataAccess DA, string name, out T[] values)
    {
      var ok = TryGetGooList(DA, name, out var list);
      // Unlike TryGetDataList, no error is raised, and a hidden or empty input returns false with
      // values null; for example, a hidden input gives ok true, values null, result false.
      values = list?.Select(x => TryConvert(x, out T v) ? v : default).ToArray();
      return ok && values != null;
    }

    /// <summary>
    /// Enums are written as their integer value; for example, a member declared as 2 is output as
    /// 2.
    /// </summary>
    static object ToOutput(object value) => value is Enum e ? Convert.ToInt32(e) : value;

    /// <summary>Sets the output by name; the value function runs only where the output is shown, and null sets nothing.</summary>
    protected bool TrySetData<T>(IGH_DataAccess DA, string name, Func<T> value)
    {
      var index = Params.IndexOfOutputParam(name);
      // Returning before value() runs means the work of computing a hidden output is never done.
      if (index < 0) return false;
      var data = value();
      if (data is null) return false;
      return DA.SetData(index, ToOutput(data));
    }

    protected bool TrySetDataList<T>(IGH_DataAccess DA, string name, Func<IEnumerable<T>> values)
    {
      var index = Params.IndexOfOutputParam(name);
      if (index < 0) return false;
      var data = values();
      if (data is null) return false;
      // Each item goes through ToOutput, so a list of enums becomes a list of integers.
      return DA.SetDataList(index, data.Select(x => ToOutput(x)));
    }

    /// <summary>Sets one branch per inner list, under the iteration's target path.</summary>
    protected bool TrySetDataTree<T>(IGH_DataAccess DA, string name, Func<IEnumerable<IEnumerable<T>>> values)
    {
      var index = Params.IndexOfOutputParam(name);
      if (index < 0) return false;
      var data = values();
      if (data is null) return false;
      var param = Params.Output[index];
      // The path of the current iteration, so each iteration writes its own branches and they do
      // not collide.
      var path = DA.ParameterTargetPath(index);
      var tree = new GH_Structure<IGH_Goo>();
      var i = 0;
      foreach (var branch in data)
      {
        // With target path {0;1}, the first inner list goes to {0;1;0} and the second to {0;1;1};
        // a null inner list still creates its branch, left empty.
        var target = tree.EnsurePath(path.AppendElement(i++));
        // Null items stay null in the branch; the others pass through the output parameter's own
        // goo conversion.
        if (branch != null) target.AddRange(branch.Select(x => x is null ? null : param.ConvertToGoo(ToOutput(x))));
      }
      return DA.SetDataTree(index, tree);
    }
    #endregion

    #region Persistent values
    /// <summary>
    /// A missing key, or a stored value of another type, gives the default. For example, a double
    /// stored under a name read as int returns defaultValue.
    /// </summary>
    protected T GetValue<T>(string name, T defaultValue) => values.TryGetValue(name, out var value) && value is T result ? result : defaultValue;

    protected void SetValue<T>(string name, T value)
    {
      values[name] = value;
      // Called on every set, even when the value is unchanged.
      ValuesChanged();
    }

    /// <summary>Runs when a persistent value changes, and after the component is read.</summary>
    protected virtual void ValuesChanged() { }

    /// <summary>Runs when the editor switches between full names and nicknames on the canvas.</summary>
    protected virtual void CanvasFullNamesChanged() { }

    /// <summary>
    /// A named method, so that the -= in RemovedFromDocument matches the handler by target and
    /// method.
    /// </summary>
    void OnCanvasFullNamesChanged() => CanvasFullNamesChanged();

    public override void AddedToDocument(GH_Document document)
    {
      base.AddedToDocument(document);
      // The subscription lasts only while the component is in a document; RemovedFromDocument
      // undoes it.
      Grasshopper.CentralSettings.CanvasFullNamesChanged += OnCanvasFullNamesChanged;
    }

    public override void RemovedFromDocument(GH_Document document)
    {
      Grasshopper.CentralSettings.CanvasFullNamesChanged -= OnCanvasFullNamesChanged;
      base.RemovedFromDocument(document);
    }

    public override bool Write(GH_IWriter writer)
    {
      var chunk = writer.CreateChunk("Values");
      // Keys lists every name so Read knows which items to look for. An entry of another type is
      // listed but not written, and Read then skips it.
      chunk.SetString("Keys", string.Join("\n", values.Keys));
      foreach (var value in values)
      {
        switch (value.Value)
        {
          case bool b: chunk.SetBoolean(value.Key, b); break;
          case int i: chunk.SetInt32(value.Key, i); break;
          case double d: chunk.SetDouble(value.Key, d); break;
          case string s: chunk.SetString(value.Key, s); break;
        }
      }
      // The shown names are saved so that Read can show the same parameters in the same order.
      writer.SetString("InputNames", string.Join("\n", Params.Input.Select(x => x.Name)));
      writer.SetString("OutputNames", string.Join("\n", Params.Output.Select(x => x.Name)));
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // Runs before base.Read, so the parameters exist and are in order when the base restores
      // their saved state.
      if (reader.ItemExists("InputNames")) Show(Params.Input, Inputs, reader.GetString("InputNames"), GH_ParameterSide.Input);
      if (reader.ItemExists("OutputNames")) Show(Params.Output, Outputs, reader.GetString("OutputNames"), GH_ParameterSide.Output);
      var ok = base.Read(reader);
      if (reader.FindChunk("Values") is GH_IReader chunk)
      {
        // RemoveEmptyEntries makes an empty Keys string give no keys at all.
        foreach (var key in chunk.GetString("Keys").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
          bool b = false; int i = 0; double d = 0; string s = null;
          // The first typed read that succeeds decides the type the value gets back.
          if (chunk.TryGetBoolean(key, ref b)) values[key] = b;
          else if (chunk.TryGetInt32(key, ref i)) values[key] = i;
          else if (chunk.TryGetDouble(key, ref d)) values[key] = d;
          else if (chunk.TryGetString(key, ref s)) values[key] = s;
        }
      }
      // Called even when no Values chunk exists, so subclasses can always update from their values
      // after a read.
      ValuesChanged();
      return ok;
    }

    /// <summary>Shows the named parameters of the definitions, in their order, and no others.</summary>
    void Show(List<IGH_Param> list, ParamDefinition[] definitions, string names, GH_ParameterSide side)
    {
      var shown = new HashSet<string>(names.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
      // ToList takes a copy, because unregistering changes the list being filtered.
      foreach (var param in list.Where(x => !shown.Contains(x.Name)).ToList())
      {
        if (side == GH_ParameterSide.Input) Params.UnregisterInputParameter(param);
        else Params.UnregisterOutputParameter(param);
      }
      // Index counts every named definition, present or added, so a new twin lands at its
      // definition-order slot. For example, with definitions A, B, C, saved names A and C, and
      // only A shown, C is registered at 1.
      var index = 0;
      foreach (var definition in definitions.Where(x => shown.Contains(x.Param.Name)))
      {
        if (!list.Any(x => x.Name == definition.Param.Name))
        {
          if (side == GH_ParameterSide.Input) Params.RegisterInputParam(CreateTwin(definition.Param), index);
          else Params.RegisterOutputParam(CreateTwin(definition.Param), index);
        }
        index++;
      }
      VariableParameterMaintenance();
    }
    #endregion

    #region Variable parameters
    ParamDefinition[] Definitions(GH_ParameterSide side) => side == GH_ParameterSide.Input ? Inputs : Outputs;
    List<IGH_Param> Shown(GH_ParameterSide side) => side == GH_ParameterSide.Input ? Params.Input : Params.Output;

    /// <summary>The hidden definition that belongs at the index, between the shown parameters around it.</summary>
    ParamDefinition Candidate(GH_ParameterSide side, int index)
    {
      var definitions = Definitions(side);
      var shown = Shown(side);
      var start = index == 0 ? 0 : IndexOf(definitions, shown[index - 1].Name) + 1;
      var end = index < shown.Count ? IndexOf(definitions, shown[index].Name) : definitions.Length;
      // Only end can go negative, when the shown parameter at the index has no definition. A
      // preceding one without a definition gives start 0.
      if (start < 0 || end < 0) return null;
      for (int i = start; i < end; i++)
        if (!shown.Any(x => x.Name == definitions[i].Param.Name))
          return definitions[i];
      return null;
    }

    public virtual bool CanInsertParameter(GH_ParameterSide side, int index) => Candidate(side, index) != null;

    public virtual bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      var definitions = Definitions(side);
      var i = IndexOf(definitions, Shown(side)[index].Name);
      // Binding parameters, and shown parameters with no definition, cannot be removed.
      return i >= 0 && definitions[i].Relevance != ParamRelevance.Binding;
    }

    /// <summary>
    /// Null when no hidden definition fits between the neighbours at the index.
    /// </summary>
    public virtual IGH_Param CreateParameter(GH_ParameterSide side, int index) => Candidate(side, index) is ParamDefinition definition ? CreateTwin(definition.Param) : null;

    /// <summary>
    /// Always permits removal; ToggleParameter calls it before unregistering, so an override can
    /// veto the change.
    /// </summary>
    public virtual bool DestroyParameter(GH_ParameterSide side, int index) => true;

    public virtual void VariableParameterMaintenance() { }

    /// <summary>Each parameter the user may add or remove, checked where it is shown.</summary>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      foreach (var side in new[] { GH_ParameterSide.Input, GH_ParameterSide.Output })
      {
        // Binding definitions are left out, since they can be neither removed nor added.
        var optional = Definitions(side).Where(x => x.Relevance != ParamRelevance.Binding).ToList();
        if (optional.Count == 0) continue;
        var parent = Menu_AppendItem(menu, side == GH_ParameterSide.Input ? "Inputs" : "Outputs");
        foreach (var definition in optional)
        {
          var name = definition.Param.Name;
          // The name is copied per definition so each menu click toggles its own parameter.
          Menu_AppendItem(parent.DropDown, name, (s, e) => ToggleParameter(side, name), true, Shown(side).Any(x => x.Name == name));
        }
      }
    }

    void ToggleParameter(GH_ParameterSide side, string name)
    {
      var shown = Shown(side);
      var index = shown.FindIndex(x => x.Name == name);
      // Recorded before any change, so undo restores the parameter set as it was.
      RecordUndoEvent(index < 0 ? $"Add {name}" : $"Remove {name}");
      if (index >= 0)
      {
        if (!DestroyParameter(side, index)) return;
        if (side == GH_ParameterSide.Input) Params.UnregisterInputParameter(shown[index]);
        else Params.UnregisterOutputParameter(shown[index]);
      }
      else
      {
        var definitions = Definitions(side);
        var position = IndexOf(definitions, name);
        // Counts shown parameters whose definition comes earlier; ones without a definition give
        // -1 and count as earlier. For example, with definitions A, B, C and shown A and C, adding
        // B inserts at 1.
        var at = shown.Count(x => IndexOf(definitions, x.Name) < position);
        var param = CreateTwin(definitions[position].Param);
        if (side == GH_ParameterSide.Input) Params.RegisterInputParam(param, at);
        else Params.RegisterOutputParam(param, at);
      }
      VariableParameterMaintenance();
      Params.OnParametersChanged();
      // The changed parameter set takes effect on the next solution.
      ExpireSolution(true);
    }

    /// <summary>Moves the item to just after the last item of its menu named in the list.</summary>
    protected static void Menu_MoveItem(ToolStripItem item, string[] after)
    {
      // Does nothing for an item that is not in a menu, or when no item's text is in after.
      var items = item?.Owner?.Items;
      if (items is null) return;
      var anchor = items.Cast<ToolStripItem>().LastOrDefault(x => after.Contains(x.Text));
      if (anchor is null) return;
      items.Remove(item);
      // IndexOf is taken after the removal, so the item lands right after the anchor whether it
      // started above or below it.
      items.Insert(items.IndexOf(anchor) + 1, item);
    }
    #endregion

    /// <summary>
    /// A button drawn under the component that expires it; Pressed is true during the solution
    /// that a click starts.
    /// </summary>
    public class ExpireButtonAttributes : ZuiAttributes
    {
      /// <summary>
      /// True only between a left press inside the button and the next mouse up.
      /// </summary>
      bool pressing;

      public ExpireButtonAttributes(ZuiComponent owner) : base(owner) { }

      protected virtual string DisplayText => "Expire";
      protected virtual bool Visible => true;
      public bool Pressed { get; private set; }
      public Rectangle ButtonBounds { get; private set; }

      protected override void Layout()
      {
        base.Layout();
        // A hidden button has empty bounds, so no click can hit it and the component keeps its
        // size.
        if (!Visible) { ButtonBounds = Rectangle.Empty; return; }
        var bounds = Rectangle.Round(Bounds);
        // A strip 22 units tall and as wide as the body, placed under it.
        ButtonBounds = new Rectangle(bounds.X, bounds.Bottom, bounds.Width, 22);
        // Widening Bounds makes the canvas draw the strip and hit-test it as part of the
        // component.
        Bounds = RectangleF.Union(Bounds, ButtonBounds);
      }

      public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
      {
        if (e.Button == MouseButtons.Left && Visible && ButtonBounds.Contains(Point.Round(e.CanvasLocation)))
        {
          pressing = true;
          // Capture sends the matching mouse up to these attributes even when the pointer has left
          // them.
          return GH_ObjectResponse.Capture;
        }
        return base.RespondToMouseDown(sender, e);
      }

      public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
      {
        if (!pressing) return base.RespondToMouseUp(sender, e);
        pressing = false;
        // Releasing outside the button cancels the click.
        if (ButtonBounds.Contains(Point.Round(e.CanvasLocation)))
        {
          Pressed = true;
          // ExpireSolution(true) solves at once, so the solution sees Pressed true, and finally
          // clears it even if solving throws.
          try { Owner.ExpireSolution(true); }
          finally { Pressed = false; }
        }
        return GH_ObjectResponse.Release;
      }
    }
  }

  /// <summary>Component attributes with a progress meter for long solutions.</summary>
  public class ZuiAttributes : GH_ComponentAttributes
  {
    public ZuiAttributes(IGH_Component owner) : base(owner) { }

    public int ProgressValue { get; private set; }

    public void StartProgressMeter(int total, string text)
    {
      ProgressValue = 0;
    }

    /// <summary>Advances the meter; false once the user aborted the solution.</summary>
    public bool UpdateProgressMeter(int step, bool absolute)
    {
      // With absolute, step is the new value; otherwise it is added, so 3 then 2 relative gives 5.
      ProgressValue = absolute ? step : ProgressValue + step;
      // Reads the escape key at each update, so callers should stop their loop on false.
      return !GH_Document.IsEscapeKeyDown();
    }

    public void StopProgressMeter()
    {
      ProgressValue = 0;
    }
  }
}
