// Stand-in (not the real library): the C5 collection interfaces and event arguments that the C5 fragments in src/C5 name, declared only.
using System;

namespace C5
{
	public interface ICollectionValue<T> { }
	public interface IExtensible<T> { }
	public interface ICollection<T> { }
	public interface ISorted<T> { }
	public class ItemCountEventArgs<T> : EventArgs { }
	public class ItemAtEventArgs<T> : EventArgs { }
	public class ClearedEventArgs : EventArgs { }
}
