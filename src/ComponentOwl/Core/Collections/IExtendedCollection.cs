using System.Collections;
using System.Collections.Generic;

namespace ComponentOwl.Core.Collections
{
    /// <summary>
    /// The collection contract under IExtendedList: generic and non-generic at once.
    /// </summary>
    public interface IExtendedCollection<TItem> : ICollection, ICollection<TItem>
    {
    }
}
