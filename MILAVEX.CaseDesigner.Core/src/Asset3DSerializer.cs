/*
 * Extends the devDept file serializer so that Drilling and DirectionalAxis objects are written
 * through protobuf-net surrogates. FillModel registers each model type with its surrogate and
 * gives the surrogate's fields numeric tags. Type-name lookup tries the runtime first and the base
 * serializer second.
 */
using devDept.Serialization;
using ProtoBuf.Meta;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
    public class Asset3DSerializer : FileSerializer
    {
        protected override void FillModel()
        {
            // Once the runtime model is compiled it is left as is, so these registrations are
            // added only while the model is still open.
            if (ModelIsCompiled()) return;

            base.FillModel();

            Model.Add(typeof(Drilling), false).SetSurrogate(typeof(DrillingSurrogate));
            // The numbers are protobuf field tags; changing or reusing one makes previously saved
            // files read into the wrong fields.
            var metaTypeDrillingSurrogate = Model[typeof(DrillingSurrogate)].Add(1, "X").Add(2, "Y").Add(3, "Z").Add(4, "Diameter").Add(5, "DirectionalAxis").Add(6, "DirectionalAxisString");
            metaTypeDrillingSurrogate.SetCallbacks(null, null, "BeforeDeserialize", null);
            metaTypeDrillingSurrogate.UseConstructor = false;

            Model.Add(typeof(DirectionalAxis), false).SetSurrogate(typeof(DirectionalAxisSurrogate));
            var metaTypeDirectionalAxisSurrogate = Model[typeof(DirectionalAxisSurrogate)].Add(1, "Axis").Add(2, "Direction");
            metaTypeDirectionalAxisSurrogate.SetCallbacks(null, null, "BeforeDeserialize", null);
            metaTypeDirectionalAxisSurrogate.UseConstructor = false;
        }

        protected override System.Type GetTypeForObject(string typeName)
        {
            // The lookup ignores case and returns null instead of throwing, so unknown names fall
            // through to the base resolver.
            return System.Type.GetType(typeName, false, true) ?? base.GetTypeForObject(typeName);
        }

        public Asset3DSerializer() : base()
        {

        }
        public Asset3DSerializer(contentType contentType) : base(contentType)
        {

        }
    }
}
