// Stand-in for the CAD host's SDK: the document's lights, render content tables and render settings.
using System;
using Rhino.DocObjects.Tables;
using Rhino.Render;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        LightTable lights;
        RenderMaterialTable renderMaterials;
        RenderEnvironmentTable renderEnvironments;
        RenderTextureTable renderTextures;
        RenderSettings renderSettings;

        public LightTable Lights => lights ??= new LightTable(this);
        public RenderMaterialTable RenderMaterials => renderMaterials ??= new RenderMaterialTable(this);
        public RenderEnvironmentTable RenderEnvironments => renderEnvironments ??= new RenderEnvironmentTable(this);
        public RenderTextureTable RenderTextures => renderTextures ??= new RenderTextureTable(this);
        /// <summary>The sun, skylight and environments; a new model's sun is off, at latitude and longitude 0, at the time the settings are first read.</summary>
        public RenderSettings RenderSettings => renderSettings ??= new RenderSettings(this);

        public static event EventHandler<LightTableEventArgs> LightTableEvent;
        internal static void RaiseLightTableEvent(LightTableEventArgs e) => LightTableEvent?.Invoke(e.Document, e);
    }
}
