// Stand-in for the node editor's canvas attributes: layout boxes and mouse responses, no drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        RectangleF Bounds { get; set; }
        bool Selected { get; set; }
        void PerformLayout();
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract partial class GH_Attributes<T> : IGH_Attributes where T : class, IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public IGH_Attributes Parent { get; set; }
        public IGH_Attributes GetTopLevel => Parent?.GetTopLevel ?? this;
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }
        public virtual bool HasInputGrip => true;
        public virtual bool HasOutputGrip => true;
        public virtual bool AllowMessageBalloon => true;
        public virtual bool IsPickRegion(PointF point) => Bounds.Contains(point);

        /// <summary>Window picks need the whole object inside the box, crossing picks any overlap.</summary>
        public virtual bool IsPickRegion(RectangleF box, GH_PickBox method) =>
            method == GH_PickBox.Window ? box.Contains(Bounds) : box.IntersectsWith(Bounds);

        /// <summary>Where wires come in: the middle of the left edge.</summary>
        public virtual PointF InputGrip => new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2);
        /// <summary>Where wires go out: the middle of the right edge.</summary>
        public virtual PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2);

        public void PerformLayout() => Layout();
        protected virtual void Layout() { Bounds = new RectangleF(Pivot.X, Pivot.Y, 100, 40); }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        /// <summary>Draws a wire from the output grip of each source into this object's input grip.</summary>
        protected void RenderIncomingWires(GH_Painter painter, IEnumerable<IGH_Param> sources, GH_ParamWireDisplay style)
        {
            if (painter is null || sources is null || style == GH_ParamWireDisplay.hidden) return;
            var colour = style == GH_ParamWireDisplay.faint ? Color.FromArgb(60, Color.Black) : Color.Black;
            foreach (var source in sources)
            {
                var from = source.Attributes is IGH_Attributes a ? new PointF(a.Bounds.Right, a.Bounds.Top + a.Bounds.Height / 2) : PointF.Empty;
                painter.DrawConnection(from, InputGrip, colour, style == GH_ParamWireDisplay.faint ? 1f : 2f);
            }
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e) { }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public partial class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
        protected override void Layout()
        {
            // The box is sized from the parameter counts alone: 60 wide and 20 high for each row
            // of the longer side, centred on the pivot. For example, 3 inputs and 1 output give a
            // 60 by 60 box starting 30 left of and 30 above the pivot, and no parameters still
            // give one row of 20. The library's layout also makes room for parameter names and the
            // component's icon or name.
            var height = 20 * Math.Max(Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count), 1);
            Bounds = new RectangleF(Pivot.X - 30, Pivot.Y - height / 2f, 60, height);
        }
    }

    public partial class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }

    public partial class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param owner, IGH_Attributes parent) : base(owner) { Parent = parent; }
    }
}

namespace Grasshopper.GUI
{
    public partial class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, System.Windows.Forms.MouseButtons button)
        {
            CanvasLocation = canvasLocation; Button = button;
        }
        public PointF CanvasLocation { get; }
        public System.Windows.Forms.MouseButtons Button { get; }
    }

    public partial class GH_TooltipDisplayEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public Bitmap Icon { get; set; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { First, Groups, Wires, Objects }

    /// <summary>The editor's canvas: a plain WinForms control that paints nothing.</summary>
    public partial class GH_Canvas : System.Windows.Forms.Control
    {
        public GH_Canvas()
        {
            Viewport = new GH_Viewport(this);
            Painter = new GH_Painter(this);
        }

        public GH_Viewport Viewport { get; }
        public GH_Painter Painter { get; }

        /// <summary>The opacity (0 to 255) of details that fade out as the active canvas zooms out below 75%.</summary>
        public static int ZoomFadeMedium => Fade(0.5f, 0.75f);
        /// <summary>The opacity (0 to 255) of details that fade out as the active canvas zooms out below 50%.</summary>
        public static int ZoomFadeLow => Fade(0.35f, 0.5f);

        static int Fade(float gone, float full)
        {
            var zoom = Instances.ActiveCanvas?.Viewport.Zoom ?? 1f;
            if (zoom >= full) return 255;
            if (zoom <= gone) return 0;
            return (int)(255 * (zoom - gone) / (full - gone));
        }
    }
}
