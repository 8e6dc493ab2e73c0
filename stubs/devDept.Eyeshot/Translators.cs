// Stand-in for devDept Eyeshot (devDept.Eyeshot.Translators, devDept.Serialization): readers and writers use one plain
// format of the stand-in's own (JSON lines of layers, blocks and entities with their points, placement and data), so a
// file written here reads back the same; files of other programs (real STEP, DXF or Eyeshot files) are not read.
using Color = System.Drawing.Color;
using System.IO;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf.Meta;

namespace devDept.Serialization
{
    public enum contentType { BinaryStream, PW3D }
    public enum serializationType { EnginStream }

    // Registers types with a protobuf-net model (as callers extend it) and turns entity data to and from plain JSON.
    public class FileSerializer
    {
        private static readonly Dictionary<Type, RuntimeTypeModel> Models = [];
        private static readonly HashSet<Type> Filled = [];
        public contentType ContentType { get; }
        protected RuntimeTypeModel Model { get; }
        public FileSerializer() : this(contentType.BinaryStream) { }
        public FileSerializer(contentType contentType)
        {
            ContentType = contentType;
            lock (Models)
            {
                if (!Models.TryGetValue(GetType(), out var model)) Models[GetType()] = model = RuntimeTypeModel.Create();
                Model = model;
                if (Filled.Add(GetType())) FillModel();
            }
        }
        protected virtual void FillModel() { }
        // The model is filled once per serializer type; later instances share it.
        protected bool ModelIsCompiled() => false;
        protected virtual Type GetTypeForObject(string typeName) => Type.GetType(typeName, false) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false)).FirstOrDefault(t => t != null) ?? typeof(object);
        internal JObject? WriteData(object? data) => data == null ? null : new JObject { ["type"] = data.GetType().FullName, ["value"] = JToken.FromObject(data, Json) };
        internal object? ReadData(JToken? data) => data is JObject o ? o["value"]!.ToObject(GetTypeForObject((string)o["type"]!), Json) : null;
        private static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
    }

    public abstract class Surrogate<T>
    {
        protected Surrogate(T obj) { if (obj != null) CopyDataFromObject(obj); }
        protected abstract T ConvertToObject();
        protected abstract void CopyDataToObject(T obj);
        protected abstract void CopyDataFromObject(T obj);
    }
}

namespace devDept.Eyeshot.Translators
{
    public abstract class WorkUnit
    {
        public bool Done { get; private set; }
        public void DoWork() { Run(); Done = true; }
        protected abstract void Run();
    }

    public class WriteParams
    {
        public IList<Entity>? Entities { get; set; }
        public LayerKeyedCollection? Layers { get; set; }
        public BlockKeyedCollection? Blocks { get; set; }
        public LineTypeKeyedCollection? LineTypes { get; set; }
        public bool SelectedOnly { get; set; }
        public WriteParams(IList<Entity>? entities = null, LayerKeyedCollection? layers = null, BlockKeyedCollection? blocks = null) { Entities = entities; Layers = layers; Blocks = blocks; }
    }

    public class WriteParamsWithUnits : WriteParams
    {
        public linearUnitsType Units { get; set; }
        public string? Author { get; set; }
        public string? Organization { get; set; }
        public string? OriginatingSystem { get; set; }
        public WriteParamsWithUnits(IList<Entity>? entities, LayerKeyedCollection? layers, BlockKeyedCollection? blocks, linearUnitsType units, bool selectedOnly)
            : base(entities, layers, blocks) { Units = units; SelectedOnly = selectedOnly; }
    }

    public class WriteFileParams : WriteParams
    {
        public contentType Content { get; }
        public serializationType Serialization { get; }
        /// <summary>
        /// The materials and textStyles arguments are accepted but dropped here, so nothing about
        /// materials or text styles reaches the written file.
        /// </summary>
        public WriteFileParams(IList<Entity>? entities, LayerKeyedCollection? layers, BlockKeyedCollection? blocks, object? materials, object? textStyles,
            LineTypeKeyedCollection? lineTypes, contentType content, serializationType serialization) : base(entities, layers, blocks)
        { LineTypes = lineTypes; Content = content; Serialization = serialization; }
    }

    public class WriteAutodeskParams : WriteParamsWithUnits
    {
        public bool AciColors { get; set; }
        public Viewport? Viewport { get; set; }
        public WriteAutodeskParams(DesignDocument document) : base(document.Entities, document.Layers, document.Blocks, document.Units, false) => LineTypes = document.LineTypes;
    }

    // The plain format: one JSON object per line.
    internal static class PlainFormat
    {
        public const string Header = "devDept.Eyeshot stand-in";
        public static void Write(TextWriter w, WriteParams p, linearUnitsType units, FileSerializer s)
        {
            w.WriteLine(new JObject { ["format"] = Header, ["units"] = units.ToString() }.ToString(Formatting.None));
            foreach (var l in p.Layers ?? []) w.WriteLine(new JObject { ["layer"] = l.Name, ["color"] = l.Color.ToArgb(), ["visible"] = l.Visible }.ToString(Formatting.None));
            var entities = (p.Entities ?? []).Where(e => !p.SelectedOnly || e.Selected).ToList();
            var used = p.Blocks == null ? [] : Utility.GetReferencedBlocksNames(entities, p.Blocks.ToDictionary(b => b.Name));
            // When SelectedOnly is set, blocks are also filtered, so that only those referenced by
            // the selected entities are written; otherwise every block is written.
            foreach (var b in p.Blocks ?? []) if (!p.SelectedOnly || used.Contains(b.Name))
                w.WriteLine(new JObject { ["block"] = b.Name, ["units"] = b.Units.ToString(), ["description"] = b.Description, ["customData"] = s.WriteData(b.CustomData), ["entities"] = new JArray(b.Entities.Select(e => ToJson(e, s))) }.ToString(Formatting.None));
            foreach (var e in entities) w.WriteLine(new JObject { ["entity"] = ToJson(e, s) }.ToString(Formatting.None));
        }
        public static void Read(TextReader r, FileSerializer s, out linearUnitsType units, LayerKeyedCollection layers, BlockKeyedCollection blocks, List<Entity> entities)
        {
            var head = r.ReadLine();
            // The header line must carry the marker text, so any file not written by these writers
            // fails here with InvalidDataException rather than being read in part.
            if (head == null || !head.Contains(Header)) throw new InvalidDataException("Not a file written by the devDept Eyeshot stand-in.");
            units = Enum.Parse<linearUnitsType>((string)JObject.Parse(head)["units"]!);
            for (var line = r.ReadLine(); line != null; line = r.ReadLine())
            {
                var o = JObject.Parse(line);
                if (o["layer"] != null) layers.AddOrReplace(new Layer((string)o["layer"]!, Color.FromArgb((int)o["color"]!)) { Visible = (bool)o["visible"]! });
                else if (o["block"] != null) blocks.AddOrReplace(new Block((string)o["block"]!, o["entities"]!.Select(e => FromJson((JObject)e, s)))
                    { Units = Enum.Parse<linearUnitsType>((string)o["units"]!), Description = (string?)o["description"], CustomData = s.ReadData(o["customData"]) });
                else entities.Add(FromJson((JObject)o["entity"]!, s));
            }
        }
        private static JArray Pts(IEnumerable<Point3D> pts) => new(pts.Select(p => new JArray(p.X, p.Y, p.Z)));
        private static List<Point3D> Pts(JToken? t) => t?.Select(a => new Point3D((double)a[0]!, (double)a[1]!, (double)a[2]!)).ToList() ?? [];
        private static JObject ToJson(Entity e, FileSerializer s)
        {
            var o = new JObject
            {
                ["type"] = e.GetType().Name, ["layer"] = e.LayerName, ["color"] = e.Color.ToArgb(), ["colorMethod"] = e.ColorMethod.ToString(),
                ["visible"] = e.Visible, ["selectable"] = e.Selectable, ["data"] = s.WriteData(e.EntityData),
            };
            switch (e)
            {
                case BlockReference br: o["blockName"] = br.BlockName; o["matrix"] = new JArray(br.Transformation.Matrix.Cast<double>()); break;
                case CompositeCurve cc: o["curves"] = new JArray(cc.CurveList.OfType<Entity>().Select(c => ToJson(c, s))); break;
                case Circle c: o["points"] = Pts([c.Center, c.Plane.Origin, c.Plane.AxisX, c.Plane.AxisY]); o["radius"] = c.Radius; break;
                case Region rg: o["points"] = Pts(rg.Vertices); o["plane"] = PlaneJson(rg.Plane); break;
                case Text t: o["points"] = Pts(t.Vertices); o["plane"] = PlaneJson(t.Plane); o["text"] = t.TextString; o["height"] = t.Height; o["alignment"] = t.Alignment.ToString(); break;
                case LinearDim d: o["points"] = Pts(d.Vertices); o["plane"] = PlaneJson(d.Plane); o["text"] = d.TextOverride; o["height"] = d.TextHeight; break;
                case PointsEntity pe: o["points"] = Pts(pe.Vertices); break;
            }
            return o;
        }
        private static JArray PlaneJson(Plane p) => Pts([p.Origin, p.AxisX, p.AxisY]);
        private static Plane PlaneOf(JToken? t) { var p = Pts(t); return new Plane(p[0], p[1].AsVector, p[2].AsVector); }
        private static Entity FromJson(JObject o, FileSerializer s)
        {
            var pts = Pts(o["points"]);
            Entity e = (string)o["type"]! switch
            {
                nameof(BlockReference) => new BlockReference(new Transformation(ToMatrix(o["matrix"]!)), (string)o["blockName"]!),
                nameof(CompositeCurve) => new CompositeCurve(o["curves"]!.Select(c => (ICurve)FromJson((JObject)c, s))),
                nameof(Circle) => new Circle(new Plane(pts[1], pts[2].AsVector, pts[3].AsVector), pts[0], (double)o["radius"]!),
                nameof(Region) => new Region([new LinearPath(pts)], PlaneOf(o["plane"])),
                nameof(Text) => new Text(PlaneOf(o["plane"]), pts[0], (string?)o["text"] ?? "", (double)o["height"]!, Enum.Parse<Text.alignmentType>((string)o["alignment"]!)),
                nameof(LinearDim) => new LinearDim(PlaneOf(o["plane"]), pts[0], pts[1], pts[2], (double)o["height"]!) { TextOverride = (string?)o["text"] },
                nameof(Line) => new Line(pts[0], pts[1]),
                nameof(LinearPath) => new LinearPath(pts),
                nameof(Brep) => new Brep(pts),
                nameof(Solid) => new Solid(pts),
                _ => new Mesh(pts),
            };
            e.LayerName = (string)o["layer"]!; e.Color = Color.FromArgb((int)o["color"]!); e.ColorMethod = Enum.Parse<colorMethodType>((string)o["colorMethod"]!);
            e.Visible = (bool)o["visible"]!; e.Selectable = (bool)o["selectable"]!; e.EntityData = s.ReadData(o["data"]);
            return e;
        }
        private static double[,] ToMatrix(JToken t) { var v = t.Select(x => (double)x).ToArray(); var m = new double[4, 4]; for (var i = 0; i < 16; i++) m[i / 4, i % 4] = v[i]; return m; }
    }

    public abstract class ReadFileAsync : WorkUnit
    {
        private readonly FileSerializer _serializer;
        public string? FilePath { get; }
        public string? FileName => FilePath == null ? null : Path.GetFileName(FilePath);
        public linearUnitsType Units { get; private set; } = linearUnitsType.Millimeters;
        public Entity[] Entities { get; private set; } = [];
        public BlockKeyedCollection Blocks { get; } = new();
        public LayerKeyedCollection Layers { get; } = new();
        private readonly Stream? _stream;
        protected ReadFileAsync(string? filePath, Stream? stream, FileSerializer? serializer) { FilePath = filePath; _stream = stream; _serializer = serializer ?? new FileSerializer(); }
        protected override void Run()
        {
            var list = new List<Entity>();
            using var r = _stream != null ? new StreamReader(_stream, leaveOpen: true) : new StreamReader(FilePath ?? throw new ArgumentNullException(nameof(FilePath)));
            PlainFormat.Read(r, _serializer, out var units, Layers, Blocks, list);
            Units = units; Entities = list.ToArray();
        }
        public void AddTo(DesignDocument document)
        {
            foreach (var l in Layers) document.Layers.AddOrReplace(l);
            foreach (var b in Blocks) document.Blocks.AddOrReplace(b);
            document.Entities.AddRange(Entities);
        }
        /// <summary>
        /// asRootBlock is ignored in this stub: the layers, blocks and entities always go straight
        /// into the workspace's document, as in the DesignDocument overload.
        /// </summary>
        public void AddTo(Workspace design, bool asRootBlock = false) => AddTo(design.Document);
    }

    public class ReadFile : ReadFileAsync
    {
        /// <summary>
        /// dispose is ignored in this stub: the stream is read with leaveOpen set and is never
        /// closed, whereas Eyeshot's ReadFile closes it after reading when dispose is true.
        /// </summary>
        public ReadFile(Stream stream, FileSerializer serializer, bool dispose = true) : base(null, stream, serializer) { }
        public ReadFile(Stream stream, bool dispose, contentType content) : base(null, stream, new FileSerializer(content)) { }
    }

    public class ReadSTEP : ReadFileAsync
    {
        public ReadSTEP(string? filePath) : base(filePath, null, null) { }
    }

    public abstract class WriteFileAsync : WorkUnit
    {
        private readonly WriteParams _params;
        private readonly string? _path;
        private readonly Stream? _stream;
        private readonly FileSerializer _serializer;
        protected WriteFileAsync(WriteParams p, string? path, Stream? stream, FileSerializer? serializer) { _params = p; _path = path; _stream = stream; _serializer = serializer ?? new FileSerializer(); }
        protected override void Run()
        {
            using var w = _stream != null ? new StreamWriter(_stream, leaveOpen: true) : new StreamWriter(_path ?? throw new ArgumentNullException("fileName"));
            // Only Units is taken from the parameters, and it defaults to millimeters when they
            // carry none; Author, Organization, OriginatingSystem, AciColors and Viewport never
            // reach the output.
            PlainFormat.Write(w, _params, (_params as WriteParamsWithUnits)?.Units ?? linearUnitsType.Millimeters, _serializer);
        }
    }

    public class WriteFile : WriteFileAsync
    {
        public WriteFile(WriteFileParams p, Stream stream, FileSerializer? serializer = null) : base(p, null, stream, serializer) { }
    }

    public class WriteSTEP : WriteFileAsync { public WriteSTEP(WriteParamsWithUnits p, string fileName) : base(p, fileName, null, null) { } }
    public class WriteAutodesk : WriteFileAsync { public WriteAutodesk(WriteAutodeskParams p, string fileName) : base(p, fileName, null, null) { } }
}
