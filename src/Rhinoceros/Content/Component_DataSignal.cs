/*
 * Holds back data streams until a Boolean signal is true, then forwards them in one extra
 * solution. A blocked solve only reads the Signal tree, records whether any value is true, bumps
 * the Solution counter and expires output 0 alone, while ClearData leaves the stream outputs
 * holding their earlier trees. When the signal was true, AfterSolveInstance schedules a new
 * solution that expires this component, and that solve copies each Stream input tree to the
 * matching output and resets the counter. Output parameters are kept one-for-one with inputs, and
 * nicknames are copied from inputs to outputs.
 */
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace IOComponents.Rhinoceros.Content
{
  /// <summary>
  /// Input 0 is the Signal and output 0 the counter; for every index of 1 or more, input and output
  /// at that index carry the same stream.
  /// </summary>
  class Component_DataSignal : ZuiComponent
  {
    const string _Signal_ = "Signal";

    public override GH_Exposure                  Exposure    => GH_Exposure.hidden;
    public override Guid                         ComponentGuid => new Guid("{CDEB9D41-399A-4447-BAEA-E520CA743E9F}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        // Null means there is no document, no Signal input or no non-null value; otherwise the
        // icon is red when all values are false and green when any value is true.
        switch (CurrentAction)
        {
          case null:
            return global::IOComponents.Properties.Resources.DataSignal_24x24;
          case false:
            return global::IOComponents.Properties.Resources.DataSignal_Red_24x24;
          default:
            return global::IOComponents.Properties.Resources.DataSignal_Green_24x24;
        }
      }
    }

    public Component_DataSignal() : base("Data Signal", "Signal", "Conditionally delay data on its way through the document.", "Params", "Util")
    {
      Params.ParameterChanged += ParameterChanged;
    }

    /// <summary>
    /// ExpireNow is set by a blocked solve when any signal value is true, is read by the expire,
    /// clear and solve steps that follow, and is cleared by the forwarding solve.
    /// </summary>
    private bool ExpireNow;
    private bool Recompute;
    /// <summary>
    /// Counts solves since data last passed; it is reset to 0 when data is forwarded and raised
    /// after every solve.
    /// </summary>
    int Skipped;

    /// <summary>
    /// The first non-null Signal value sets the flag and any later true makes it true, so false,
    /// true, false ends as true and all false stays false.
    /// </summary>
    private bool?           CurrentAction     
    {
      get
      {
        bool? flag = null;
        if (OnPingDocument() is not null)
        {
          int index = Params.IndexOfInputParam(_Signal_);
          if(index >= 0)
          {
            if (Params.Input[index] is Param_Boolean _signal)
            {
              foreach (var item in _signal.VolatileData.AllData(true).Cast<GH_Boolean>())
              {
                if (item is not null)
                {
                  if (flag is null)
                  {
                    flag = item.Value;
                  }
                  else
                  {
                    flag = item.Value ? true : flag;
                  }
                }
              }
              return flag;
            }

          }
          else
          {
            return flag;
          }
          return flag;
        }
        return flag;
      }
    }

    protected override ParamDefinition[] Inputs
    {
      get
      {
        // Allows one more input than there is now, so a new stream can be added, with a minimum of
        // 2 and a cap of 11; 3 inputs give 4 definitions, Signal plus Streams 0 to 2.
        var paramSize = Math.Min(Math.Max(2, Params.Input.Count + 1), 11);
        var paramArray = new ParamDefinition[paramSize];

        paramArray[0] = new ParamDefinition
        (
          new Param_Boolean()
          {
            Name        = _Signal_,
            NickName    = _Signal_.Substring(0, 2),
            Description = "Whether or not Data should pass",
            Optional = true,
            Access = GH_ParamAccess.tree
          }
        );

        for (var i = 1; i < paramSize; i++)
        {
          // Only index Input.Count - 1 is Primary; with 3 inputs that is Stream 1 at index 2.
          var relevance = i == Params.Input.Count - 1 ? ParamRelevance.Primary : ParamRelevance.Occasional;
          paramArray[i] = new ParamDefinition
          (
            new Param_GenericObject()
            {
              Name = string.Format("Stream {0}", i - 1),
              NickName = string.Format("{0}", i - 1),
              Description = string.Format("Stream {0}", i - 1),
              Optional = true,
              Access = GH_ParamAccess.tree
            },
            relevance
          );
        }

        return paramArray;
      }
    }

    protected override ParamDefinition[] Outputs
    {
      get
      {
        // Follows the input count so that each Stream input has an output at the same index.
        var paramSize = Math.Min(Math.Max(1, Params.Input.Count), 11);
        var paramArray = new ParamDefinition[paramSize];

        paramArray[0] = new ParamDefinition
        (
          new Param_Integer()
          {
            Name        = "Solution",
            NickName    = "So",
            Description = "Amount of skipped solutions",
            Access = GH_ParamAccess.item
          }
        );

        for (var i = 1; i < paramSize; i++)
        {
          paramArray[i] = new ParamDefinition
          (
            new Param_GenericObject()
            {
              Name          = string.Format("Stream {0}", i - 1),
              NickName      = string.Format("{0}", i - 1),
              MutableNickName = false,
              Description   = string.Format("Stream {0}", i - 1),
              Access        = GH_ParamAccess.tree
            },
            ParamRelevance.Binding
          );
        }
        return paramArray;
      }
    }

    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();
      // Adds any missing output at each input index, then removes the outputs past the input
      // count, so both sides end with the same count.
      for (int index = 0; index < Params.Input.Count; index++)
      {
        if (CanInsertParameter(GH_ParameterSide.Output, index))
        {
          var param = CreateParameter(GH_ParameterSide.Output, index);
          if (CentralSettings.CanvasFullNames)
          {
            param.NickName = param.Name;
          }
          Params.RegisterOutputParam(param, index);
        }
      }
      for (int i = Params.Output.Count - 1; i >= Params.Input.Count; i--)
      {
        IGH_Param iGH_Param = Params.Output[i];
        Params.UnregisterOutputParameter(iGH_Param);
      }
    }

    protected override void CanvasFullNamesChanged()
    {
      base.CanvasFullNamesChanged();
      // Starts at 1 to leave the Signal input and the Solution output names alone.
      for (var i = 1; i < Math.Min(Params.Input.Count, Params.Output.Count); i++)
      {
        Params.Output[i].NickName = Params.Input[i].NickName;
      }
    }

    private void ParameterChanged(object sender, GH_ParamServerEventArgs e)
    {
      if (e.ParameterSide != GH_ParameterSide.Output)
      {
        if (e.OriginalArguments.Type == GH_ObjectEventType.NickName || e.OriginalArguments.Type == GH_ObjectEventType.NickNameAccepted)
        {
          for (int i = 1; i < Math.Min(Params.Input.Count, Params.Output.Count); i++)
          {
            // Trims the input nickname and copies it to the paired output.
            Params.Output[i].NickName = Params.Input[i].NickName = Params.Input[i].NickName.Trim();
          }
        }
      }
    }

    public override void ExpireSolution(bool recompute)
    {
      // Recompute is reset before expiring, so whether the next solve forwards data depends on
      // ExpireNow.
      Recompute = false;
      base.ExpireSolution(recompute);
    }

    protected override void BeforeSolveInstance()
    {
      base.BeforeSolveInstance();
      // The icon is derived from the Signal data, so its cache is dropped and it is drawn again.
      DestroyIconCache();
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    { 
      if (Recompute || ExpireNow)
      { 
        // Input 0 is the Signal, so the streams are inputs 1 to Count - 1, each going to the
        // output with the same index.
        var paramTotal = Params.Input.Count - 1;
        var rootList   = new GH_Structure<IGH_Goo> [paramTotal];
        for (var i = 0; i < paramTotal; i++)
          DA.GetDataTree(i + 1, out rootList[i]);

        Skipped   = 0;
        // Clearing ExpireNow here keeps AfterSolveInstance from scheduling another pass.
        ExpireNow = false;

        for (var i = 0; i < paramTotal; i++)
          DA.SetDataTree(i + 1, rootList[i]);
      }
      else
      {
        DA.GetDataTree(0, out GH_Structure<GH_Boolean> runVariable);
        // Only records the signal; stream outputs are not set and keep the trees that ClearData
        // left in place.
        ExpireNow = runVariable.AllData(true).OfType<GH_Boolean>().Any(x => x.Value);
      }

      // The counter is increased after solving, so it is reported here as the skipped
      // amount.
      DA.SetData(0, Skipped);
    }

    protected override void AfterSolveInstance()
    {
      base.AfterSolveInstance();
      Recompute = false;
      // Raised after output 0 is set, so a forwarding solve reports 0 and the next blocked solve
      // reports 1.
      Skipped+=1;

      if (ExpireNow)
      {
        // Expiring in a later solution runs ExpireDownStreamObjects and ClearData while ExpireNow
        // is true, so downstream objects are expired and the next solve forwards the streams.
        OnPingDocument().ScheduleSolution(0, (x)=> ExpireSolution(false));
      }
    }

    protected override void ExpireDownStreamObjects()
    {
      if (Recompute || ExpireNow)
      {
        base.ExpireDownStreamObjects();
      }
      else
      {
        // Only the Solution output is expired, so objects reading the streams are not recomputed.
        Params.Output[0].ExpireSolution(false);
      }
    }

    public override void ClearData()
    {
      if (Recompute || ExpireNow)
      {
        base.ClearData();
      }
      else
      {
        // Volatile data is left in place so stream outputs keep the last forwarded trees; only
        // messages and the phase are reset.
        this.ClearRuntimeMessages();
        Phase = GH_SolutionPhase.Blank;
      }
    }
  }
}
