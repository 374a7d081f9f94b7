using System;

namespace NHHelper.Tests
{
    /// <summary>
    /// The tests' mapped entity; Parent is a related entity, as DTO2DMN and DMNListToTable meet it.
    /// </summary>
    public class Item
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual DateTime Created { get; set; }

        public virtual Item Parent { get; set; }
    }
}
