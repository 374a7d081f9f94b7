using System;

namespace Example
{
    /// <summary>
    /// The example's mapped entity, shared by the desktop program and the web application.
    /// </summary>
    public class Customer
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual DateTime Created { get; set; }
    }
}
