using System;

namespace NHHelper.Tests
{
    /// <summary>
    /// The tests' mapped entity; Parent is a related entity, as DTO2DMN and DMNListToTable meet it.
    /// Rank, Tpbl and the getter-only Label are unmapped, as a caller's entity may have them.
    /// </summary>
    public class Item
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual DateTime Created { get; set; }

        public virtual Item Parent { get; set; }

        public virtual int? Rank { get; set; }

        public virtual string Tpbl { get; set; }

        public virtual string Label { get { return "item " + Name; } }
    }
}
