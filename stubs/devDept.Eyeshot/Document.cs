// Stand-in for devDept Eyeshot (devDept.Eyeshot): blocks, block references, entity lists, layers and the design document,
// plain holders written from this project's callers.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class BlockReference : Entity
    {
        public string BlockName { get; set; }
        public Transformation Transformation { get; set; }
        public BlockReference(string blockName) : this(new Transformation(), blockName) { }
        public BlockReference(Transformation t, string blockName) { BlockName = blockName; Transformation = t; }
        public BlockReference(Point3D insertionPoint, string blockName, double rotation = 0)
            : this(Transformation.CreateTranslation(insertionPoint.AsVector) * Transformation.CreateRotation(rotation, Vector3D.AxisZ), blockName) { }
        public Point3D InsertionPoint
        {
            get => new(Transformation[0, 3], Transformation[1, 3], Transformation[2, 3]);
            set { Transformation[0, 3] = value.X; Transformation[1, 3] = value.Y; Transformation[2, 3] = value.Z; }
        }
        public override void TransformBy(Transformation t) => Transformation = t * Transformation;
        // The block's own entities, in block coordinates.
        public Entity[] GetEntities(BlockKeyedCollection blocks) => blocks.TryGetValue(BlockName, out var b) ? b.Entities.ToArray() : [];
        // Copies of the block's entities placed by this reference, nested references exploded too.
        public Entity[] ExplodeDeep(BlockKeyedCollection blocks, bool keepBlockReferences = false) => Deep(blocks, Transformation).ToArray();
        private IEnumerable<Entity> Deep(BlockKeyedCollection blocks, Transformation t)
        {
            foreach (var e in GetEntities(blocks))
                if (e is BlockReference br) foreach (var d in br.Deep(blocks, t * br.Transformation)) yield return d;
                else yield return Placed(e, t);
        }
        private static Entity Placed(Entity e, Transformation t) { var c = (Entity)e.Clone(); c.TransformBy(t); return c; }
        protected internal override IEnumerable<Point3D> GetPoints(BlockKeyedCollection? blocks)
        {
            if (blocks == null || !blocks.TryGetValue(BlockName, out var b)) return [InsertionPoint];
            var inner = b.Entities.Where(e => e.Visible).SelectMany(e => e.GetPoints(blocks)).ToList();
            if (inner.Count == 0) return [InsertionPoint];
            Utility.BoundingBox(inner, out var min, out var max);
            return Utility.GetBoundingBoxCorners(min, max).Select(p => Transformation * p);
        }
        protected override Entity Copy() => new BlockReference((Transformation)Transformation.Clone(), BlockName);
    }
}

namespace devDept.Eyeshot
{
    public class Block : ICloneable
    {
        public string Name { get; set; }
        public EntityList Entities { get; } = new();
        public Point3D BasePoint { get; set; } = Point3D.Origin;
        public string? Description { get; set; }
        public object? CustomData { get; set; }
        public linearUnitsType Units { get; set; } = linearUnitsType.NoUnits;
        public Block(string name) => Name = name;
        public Block(string name, linearUnitsType units) : this(name) => Units = units;
        public Block(string name, IEnumerable<Entity> entities) : this(name) => Entities.AddRange(entities);
        public object Clone() => new Block(Name, Entities.Select(e => (Entity)e.Clone())) { BasePoint = (Point3D)BasePoint.Clone(), Description = Description, CustomData = CustomData, Units = Units };
        public override string ToString() => Name;
    }

    public class EntityList : Collection<Entity>, IReadOnlyList<Entity>
    {
        internal BlockKeyedCollection? Blocks { get; set; }
        public void AddRange(IEnumerable<Entity> entities) { foreach (var e in entities.ToList()) Add(e); }
        public void Add(Entity entity, string layerName) { entity.LayerName = layerName; Add(entity); }
        public void Add(Entity entity, string layerName, System.Drawing.Color color) { entity.Color = color; entity.ColorMethod = colorMethodType.byEntity; Add(entity, layerName); }
        public void Translate(Vector3D v) => Translate(v.X, v.Y, v.Z);
        public int RemoveAll(Predicate<Entity> match) { var gone = this.Where(e => match(e)).ToList(); foreach (var e in gone) Remove(e); return gone.Count; }
        public Entity? Find(Predicate<Entity> match) => this.FirstOrDefault(e => match(e));
        public int FindIndex(Predicate<Entity> match) { for (var i = 0; i < Count; i++) if (match(this[i])) return i; return -1; }
        protected override void InsertItem(int index, Entity item) { if (Blocks != null) item.Blocks = Blocks; base.InsertItem(index, item); }
        protected override void SetItem(int index, Entity item) { if (Blocks != null) item.Blocks = Blocks; base.SetItem(index, item); }
        /// <summary>
        /// Both Regen overloads do nothing in this stub, unlike Eyeshot, which regenerates the
        /// entities' graphics data before they can be drawn.
        /// </summary>
        public void Regen() { }
        public void Regen(RegenOptions options) { }
        public void ForEach(Action<Entity> action) { foreach (var e in this.ToList()) action(e); }
        public void Rotate(double angle, Vector3D axis) => Rotate(angle, axis, Point3D.Origin);
        public void Translate(double dx, double dy, double dz = 0) { foreach (var e in this) e.Translate(dx, dy, dz); }
        public void Rotate(double angle, Vector3D axis, Point3D center) { foreach (var e in this) e.Rotate(angle, axis, center); }
        public void Scale(double factor) { foreach (var e in this) e.Scale(factor); }
        public Point3D BoxMin { get { Box(out var min, out _); return min; } }
        public Point3D BoxMax { get { Box(out _, out var max); return max; } }
        public Size3D BoxSize { get { Box(out var min, out var max); return new Size3D(min, max); } }
        private void Box(out Point3D min, out Point3D max)
        {
            var visible = this.Where(e => e.Visible).ToList();
            if (visible.Count == 0) { min = Point3D.Origin; max = Point3D.Origin; return; }
            Utility.BoundingBox(visible.SelectMany(e => new[] { e.BoxMin, e.BoxMax }), out min, out max);
        }
    }

    public class TempEntityList : EntityList { }

    public class NamedKeyedCollection<T> : KeyedCollection<string, T>, INotifyCollectionChanged where T : notnull
    {
        private readonly Func<T, string> _key;
        public event NotifyCollectionChangedEventHandler? CollectionChanged;
        protected NamedKeyedCollection(Func<T, string> key) : base(StringComparer.OrdinalIgnoreCase) => _key = key;
        protected override string GetKeyForItem(T item) => _key(item);
        public void AddRange(IEnumerable<T> items) { foreach (var i in items.ToList()) Add(i); }
        public bool TryAdd(T item) { if (Contains(_key(item))) return false; Add(item); return true; }
        public void AddOrReplace(T item) { Remove(_key(item)); Add(item); }
        // Items are found by their name: the index of the item of that name, or -1.
        public new int IndexOf(T item) => TryGetValue(_key(item), out var found) ? Items.IndexOf(found) : -1;
        public void Remove(IEnumerable<T> items) { foreach (var i in items.ToList()) Remove(i); }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); CollectionChanged?.Invoke(this, new(NotifyCollectionChangedAction.Add, item, index)); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); CollectionChanged?.Invoke(this, new(NotifyCollectionChangedAction.Remove, item, index)); }
        protected override void SetItem(int index, T item) { base.SetItem(index, item); CollectionChanged?.Invoke(this, new(NotifyCollectionChangedAction.Reset)); }
        protected override void ClearItems() { base.ClearItems(); CollectionChanged?.Invoke(this, new(NotifyCollectionChangedAction.Reset)); }
    }

    public class BlockKeyedCollection : NamedKeyedCollection<Block>
    {
        public BlockKeyedCollection() : base(b => b.Name) { }
        public BlockKeyedCollection(IEnumerable<Block> blocks) : this() => AddRange(blocks);
        // The block that holds a read file's own entities.
        public string RootBlockName { get; private set; } = "RootBlock";
        public void SetRootBlock(string name) => RootBlockName = name;
    }

    public class Layer
    {
        public string Name { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool Visible { get; set; } = true;
        public float LineWeight { get; set; } = 1;
        public string? LineTypeName { get; set; }
        public Layer(string name) => Name = name;
        public Layer(string name, Color color) : this(name) => Color = color;
    }

    public class LayerKeyedCollection : NamedKeyedCollection<Layer> { public LayerKeyedCollection() : base(l => l.Name) { } }

    public class LineType
    {
        public string Name { get; }
        public float[] Pattern { get; }
        public LineType(string name, float[] pattern) { Name = name; Pattern = pattern; }
    }

    public class LineTypeKeyedCollection : NamedKeyedCollection<LineType> { public LineTypeKeyedCollection() : base(l => l.Name) { } }

    public class RegenParams
    {
        public double Tolerance { get; }
        public DesignDocument? Document { get; }
        public RegenParams(double tolerance, DesignDocument? document = null) { Tolerance = tolerance; Document = document; }
    }

    public class RegenOptions { public bool Async { get; set; } }

    public class TraversalParams
    {
        public BlockKeyedCollection? Blocks { get; }
        public TraversalParams(BlockKeyedCollection? blocks) => Blocks = blocks;
    }

    // The document: entities, blocks, layers and line types. Entities added to it (or to its blocks) read its blocks.
    public class DesignDocument
    {
        public EntityList Entities { get; }
        public BlockKeyedCollection Blocks { get; } = new();
        public LayerKeyedCollection Layers { get; } = new();
        public LineTypeKeyedCollection LineTypes { get; } = new();
        public Geometry.linearUnitsType Units { get; set; } = Geometry.linearUnitsType.Millimeters;
        public DesignDocument()
        {
            Entities = new EntityList { Blocks = Blocks };
            Layers.Add(new Layer("Default"));
            Blocks.CollectionChanged += (_, e) =>
            {
                foreach (var b in e.NewItems?.OfType<Block>() ?? [])
                {
                    b.Entities.Blocks = Blocks;
                    foreach (var x in b.Entities) x.Blocks = Blocks;
                }
                // A removed block takes the document's references to it along.
                foreach (var b in e.OldItems?.OfType<Block>() ?? [])
                    Entities.RemoveAll(x => x is BlockReference br && br.BlockName == b.Name);
            };
        }
        public Block RootBlock => Blocks.TryGetValue(Blocks.RootBlockName, out var b) ? b : AddRoot();
        private Block AddRoot() { var b = new Block(Blocks.RootBlockName, Units); Blocks.Add(b); return b; }
        public void Clear() { Entities.Clear(); Blocks.Clear(); }
        // Drops blocks that no entity refers to (directly or through other blocks).
        public void Purge()
        {
            var used = Utility.GetReferencedBlocksNames(Entities, Blocks.ToDictionary(b => b.Name));
            foreach (var b in Blocks.Where(b => !used.Contains(b.Name)).ToList()) Blocks.Remove(b);
        }
    }
}
