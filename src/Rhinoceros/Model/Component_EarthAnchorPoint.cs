/*
 * Builds, edits or takes apart an Earth anchor point in Grasshopper. An optional existing location
 * supplies the starting attributes, each other input that was supplied overwrites its matching
 * field, and the rebuilt location and each of its fields go to the outputs. SolveInstance reads
 * inputs and writes outputs through running counters over two static tables, so table order and
 * read order must match. Latitude and longitude are stored in degrees and cross each parameter in
 * degrees or radians according to its UseDegrees flag. Elevation is stored in meters and converted
 * to model units using the active document's unit system.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Model
{
  public class Component_EarthAnchorPoint : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these definitions by position through an incrementing index, so
    /// inserting or reordering an entry shifts every later read.
    /// </summary>
    static readonly ZuiComponent.ParamDefinition[] inputs = new ZuiComponent.ParamDefinition[]
    {
      new ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Model.Params.Param_EarthAnchorPoint()
      {
        Name = "Location",
        NickName = "L",
        Description = "Earth location",
        Optional = true
      }, ZuiComponent.ParamRelevance.Binding),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
      {
        Name = "Name",
        NickName = "N",
        Description = "Name of this Earth location",
        Optional = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Plane()
      {
        Name = "Anchor",
        NickName = "A",
        Description = "Plane in model coordinates to associate with the longitude, latitude, and elevation values. The origin of the plane represents the model base point, while the X-axis and Y-axis represent East and North compass directions respectively",
        Optional = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Latitude",
        NickName = "La",
        Description = "Latitude on Earth.\r\n-90 = South pole, 0 = Equator, +90 = North pole",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Longitude",
        NickName = "Lo",
        Description = "Longitude on Earth.\r\n[-180, +180]",
        Optional = true,
        AngleParameter = true,
        UseDegrees = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Elevation",
        NickName = "E",
        Description = "Elevation on Earth.\r\nIn model units.",
        Optional = true,
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer()
      {
        Name = "Elevation Coord System",
        NickName = "Ecs",
        Description =
          "The zero level convention relating to a location on Earth: \r\n" +
          $"{(int)EarthCoordinateSystem.Unset:D}) Unset\r\n" +
          $"{(int)EarthCoordinateSystem.GroundLevel:D}) Ground Level\r\n" +
          $"{(int)EarthCoordinateSystem.MeanSeaLevel:D}) Mean Sea Level\r\n" +
          $"{(int)EarthCoordinateSystem.CenterOfEarth:D}) Center of Earth\r\n" +
          $"{(int)EarthCoordinateSystem.Wgs84:D}) WGS 84\r\n" +
          $"{(int)EarthCoordinateSystem.Egm2008:D}) EGM 2008\r\n",
        Optional = true
      }, ZuiComponent.ParamRelevance.Secondary)
    };

    /// <summary>
    /// The outputs mirror the inputs one for one and are written in this order by the counter in
    /// SolveInstance; none are optional because each is filled from the resulting location.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Grasshopper.Rhinoceros.Model.Params.Param_EarthAnchorPoint()
      {
        Name = "Location",
        NickName = "L",
        Description = "Earth location"
      }, ZuiComponent.ParamRelevance.Binding),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String()
      {
        Name = "Name",
        NickName = "N",
        Description = "Name of this Earth location"
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Plane()
      {
        Name = "Anchor",
        NickName = "A",
        Description = "Plane in model coordinates to associate with the longitude, latitude, and elevation values. The origin of the plane represents the model base point, while the X-axis and Y-axis represent East and North compass directions respectively"
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Latitude",
        NickName = "La",
        Description = "Latitude on Earth.\r\n-90 = South pole, 0 = Equator, +90 = North pole",
        AngleParameter = true,
        UseDegrees = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Longitude",
        NickName = "Lo",
        Description = "Longitude on Earth.\r\n[-180, +180]",
        AngleParameter = true,
        UseDegrees = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number()
      {
        Name = "Elevation",
        NickName = "E",
        Description = "Elevation on Earth.\r\nIn model units.",
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer()
      {
        Name = "Elevation Coord System",
        NickName = "Ecs",
        Description =
          "The zero level convention relating to a location on Earth: \r\n" +
          $"{(int)EarthCoordinateSystem.Unset:D}) Unset\r\n" +
          $"{(int)EarthCoordinateSystem.GroundLevel:D}) Ground Level\r\n" +
          $"{(int)EarthCoordinateSystem.MeanSeaLevel:D}) Mean Sea Level\r\n" +
          $"{(int)EarthCoordinateSystem.CenterOfEarth:D}) Center of Earth\r\n" +
          $"{(int)EarthCoordinateSystem.Wgs84:D}) WGS 84\r\n" +
          $"{(int)EarthCoordinateSystem.Egm2008:D}) EGM 2008\r\n",
      }, ZuiComponent.ParamRelevance.Secondary)
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary;

    /// <summary>
    /// Grasshopper uses this fixed identifier to match saved instances of the component, so
    /// changing it stops existing files from finding it.
    /// </summary>
    public override Guid ComponentGuid => new Guid(0xd90292fd, 0xdd7e, 0x4579, 0x95, 0xaf, 0xaf, 0x74, 0x1f, 0xc5, 0x06, 0x77);

    protected override System.Drawing.Bitmap Icon => Properties.Resources.EarthAnchorPoint_24x24;

    public Component_EarthAnchorPoint()
    : base
      (
        "Model Earth Location",
        "Earth Location",
        "Associates a model location and orientation with a latitude, longitude, and elevation value on Earth.",
        ModuleOptions.ComponentsCategory,
        ModuleOptions.ModelSubcategory
      )
    {}

    protected override ZuiComponent.ParamDefinition[] Inputs => inputs;

    protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Reads the inputs in table order, merges any supplied values into a copy of the location's
    /// attributes, checks the elevation coordinate system and then writes each output through a
    /// delegate.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var i = 0;

      // A failed read of Location ends the solve before any output is set, while the later reads
      // ignore their return value and are checked for null further down.
      if (!TryGetData<Grasshopper.Rhinoceros.Model.ModelEarthAnchorPoint>(DA, inputs[i++].Param.Name, out var valueIn))
      {
        return;
      }

      TryGetData<string>(DA, inputs[i++].Param.Name, out var nameIn);
      TryGetData<Plane>(DA, inputs[i++].Param.Name, out var anchorIn);
      TryGetData<double>(DA, inputs[i++].Param.Name, out var latitudeIn);
      TryGetData<double>(DA, inputs[i++].Param.Name, out var longitudeIn);
      TryGetData<double>(DA, inputs[i++].Param.Name, out var elevationIn);
      TryGetData<Rhino.DocObjects.EarthCoordinateSystem>(DA, inputs[i++].Param.Name, out var elevationCsIn);

      // A new location is assembled only when at least one input carries a value; otherwise
      // valueIn passes through unchanged, and if it is null the check below leaves every output
      // unset.
      if (AnyHasValue
      (
        valueIn,
        nameIn,
        anchorIn,
        latitudeIn,
        longitudeIn,
        elevationIn,
        elevationCsIn
      ))
      {
        // Attributes hold latitude in degrees, so a value entered while the live parameter is
        // switched to radians is converted first, e.g. 0.5236 becomes about 30. The parameter is
        // looked up by name because its UseDegrees flag belongs to this instance, not to the
        // static definition.
        if (latitudeIn != null && !(Params.Input[Params.IndexOfInputParam("Latitude")] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees)
        {
          latitudeIn = Rhino.RhinoMath.ToDegrees(latitudeIn.Value);
        }

        // Same conversion as latitude, e.g. a radian input of -1.5708 becomes about -90 degrees.
        if (longitudeIn != null && !(Params.Input[Params.IndexOfInputParam("Longitude")] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees)
        {
          longitudeIn = Rhino.RhinoMath.ToDegrees(longitudeIn.Value);
        }

        // Starting from the existing location's attributes, or from empty ones when there is none,
        // means any input left empty keeps its previous value.
        var valueAttributes = valueIn?.ToAttributes() ?? new Grasshopper.Rhinoceros.Model.ModelEarthAnchorPoint.Attributes();

        if (nameIn != null)
        {
          valueAttributes.Name = (Grasshopper.Rhinoceros.ModelContentName)nameIn;
        }

        if (anchorIn != null)
        {
          valueAttributes.ModelCompass = anchorIn;
        }

        if (latitudeIn != null)
        {
          valueAttributes.Latitude = latitudeIn.Value;
        }

        if (longitudeIn != null)
        {
          valueAttributes.Longitude = longitudeIn.Value;
        }

        // In a millimeter model MetersPerUnit is 0.001, so an input of 2500 is stored as 2.5
        // meters; when no Grasshopper document is found, a null RhinoDocument is passed to the
        // unit system.
        if (elevationIn != null)
        {
          // document unit system required to convert elevation
          valueAttributes.Elevation = elevationIn.Value *
            new Grasshopper.Rhinoceros.ModelUnitSystem(ActiveSpace.ModelSpace, OnPingDocument()?.RhinoDocument).MetersPerUnit;
        }

        if (elevationCsIn != null)
        {
          valueAttributes.ElevationCoordinateSystem = elevationCsIn.Value;
        }

        // An integer that matches no declared EarthCoordinateSystem member is rejected here,
        // ending the solve with an error before any output is written.
        if (valueAttributes.ElevationCoordinateSystem is EarthCoordinateSystem e && !Enum.IsDefined(typeof(EarthCoordinateSystem), e))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{(int)e}' is not a valid elevation zero value");
          return;
        }

        // The rebuilt attributes replace valueIn, so the outputs below describe the merged result
        // rather than the location that came in.
        valueIn = valueAttributes.ToModelData() as Grasshopper.Rhinoceros.Model.ModelEarthAnchorPoint;
      }

      if (valueIn != null)
      {
        var o = 0;
        // The counter o must advance exactly once per TrySetData call to keep each value aligned
        // with its row in the outputs table.
        TrySetData<Grasshopper.Rhinoceros.Model.ModelEarthAnchorPoint>(DA, outputs[o++].Param.Name, () => valueIn);
        TrySetData<Grasshopper.Rhinoceros.ModelContentName>(DA, outputs[o++].Param.Name, () => valueIn.Name);
        TrySetData<Plane?>(DA, outputs[o++].Param.Name, () => valueIn.ModelCompass);
        TrySetData<double?>(DA, outputs[o++].Param.Name, () =>
        {
          // Reverses the input conversion: stored degrees become radians when the output parameter
          // is not set to degrees, e.g. 90 becomes about 1.5708, and a missing latitude stays
          // null.
          return valueIn.Latitude is double v && !(Params.Output[Params.IndexOfOutputParam("Latitude")] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees
            ? Rhino.RhinoMath.ToRadians(v)
            : (double?)valueIn.Latitude;
        });
        TrySetData<double?>(DA, outputs[o++].Param.Name, () =>
        {
          // Same reversal for longitude, e.g. a stored 180 is output as about 3.1416 when the
          // parameter is in radians.
          return valueIn.Longitude is double v && !(Params.Output[Params.IndexOfOutputParam("Longitude")] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees
            ? Rhino.RhinoMath.ToRadians(v)
            : (double?)valueIn.Longitude;
        });
        // Divides by the same MetersPerUnit used on input, so a stored 2.5 meters reads back as
        // 2500 in a millimeter model.
        TrySetData<double?>(DA, outputs[o++].Param.Name, () =>
        {
          // document unit system required to convert elevation
          return valueIn.Elevation / new Grasshopper.Rhinoceros.ModelUnitSystem(ActiveSpace.ModelSpace, OnPingDocument()?.RhinoDocument).MetersPerUnit;
        });
        TrySetData<Rhino.DocObjects.EarthCoordinateSystem?>(DA, outputs[o++].Param.Name, () => valueIn.ElevationCoordinateSystem);
      }
    }
  }
}
