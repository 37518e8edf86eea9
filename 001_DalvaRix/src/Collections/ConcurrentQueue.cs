/*
 * A FIFO queue built as a doubly linked list of ConcurrentQueueElement nodes, with header and
 * footer fields marking its ends and one ReaderWriterLock guarding it. Count, Contains, Peek and
 * ToArray take the reader lock and may run together, while Enqueue, Dequeue, Remove and Clear take
 * the writer lock. Null items are refused, so for a reference T a null from Dequeue or Peek means
 * the queue was empty. For a value type, the default(T) returned by an empty queue looks the same
 * as a stored default. The node methods do no locking, and the queue calls them only while holding
 * its lock.
 */
using System.Linq;
using System.Text;
using System.Threading;

namespace DalvaRix.Collections
{
    /// <summary>
    /// Linked queue guarded by a reader/writer lock
    /// </summary>
    public class ConcurrentQueue<T>
    {
        /// <summary>
        /// A node with Prev and Next links: a node without Prev is a head and a node without Next
        /// is a tail.
        /// </summary>
        internal class ConcurrentQueueElement
        {
            private ConcurrentQueueElement prev;
            private ConcurrentQueueElement next;
            private T value;
            public ConcurrentQueueElement(T value)
            {
                this.value = value;
            }
            public ConcurrentQueueElement Prev
            {
                get { return this.prev; }
                set { this.prev = value; }
            }
            public ConcurrentQueueElement Next
            {
                get { return this.next; }
                set { this.next = value; }
            }
            public bool IsHeader()
            {
                return this.Prev == null;
            }
            public bool IsFooter()
            {
                return this.Next == null;
            }
            /// <summary>
            /// Walks back to the head, then counts forward to the end, so the cost grows with the
            /// length; for example, three nodes take three iterations.
            /// </summary>
            public int Size()
            {
                ConcurrentQueueElement header = this.GetHeader();
                int count = 0;
                while (header != null)
                {
                    header = header.Next;
                    count++;
                }
                return count;
            }
            public T GetValue()
            {
                return this.value;
            }
            public void SetValue(T value)
            {
                this.value = value;
            }
            /// <summary>
            /// Follows Prev links recursively until it reaches a node with no predecessor.
            /// </summary>
            public ConcurrentQueueElement GetHeader()
            {
                if (this.prev != null)
                {
                    return this.prev.GetHeader();
                }
                return this;
            }
            public ConcurrentQueueElement GetFooter()
            {
                if (this.next != null)
                {
                    return this.next.GetFooter();
                }
                return this;
            }
            /// <summary>
            /// Links element directly before this node and repairs the old predecessor's Next. The
            /// element's own links are overwritten without being detached from anywhere else, so it
            /// must be a free node.
            /// </summary>
            public void Insert(ConcurrentQueueElement element)
            {
                if (this.Prev != null)
                {
                    this.Prev.Next = element;
                }
                element.Prev = this.Prev;
                this.Prev = element;
                element.Next = this;
            }
            /// <summary>
            /// Links element directly after this node and repairs the old successor's Prev; Enqueue
            /// calls it on the footer.
            /// </summary>
            public void Append(ConcurrentQueueElement element)
            {
                if (this.Next != null)
                {
                    this.Next.Prev = element;
                }
                element.Next = this.Next;
                element.Prev = this;
                this.Next = element;
            }
            public void Remove()
            {
                this.Remove(this);
            }
            /// <summary>
            /// Joins the node's neighbours to each other and clears the node's own links. It does
            /// not touch the queue's header or footer, so callers must move those first.
            /// </summary>
            public void Remove(ConcurrentQueueElement element)
            {
                if (element.Prev != null)
                {
                    element.Prev.Next = element.Next;
                }
                if (element.Next != null)
                {
                    element.Next.Prev = element.Prev;
                }
                element.Prev = null;
                element.Next = null;
            }
            /// <summary>
            /// Lists every value from the head onward, each prefixed with "V:".
            /// </summary>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (ConcurrentQueueElement next = this.GetHeader(); next != null; next = next.Next)
                {
                    stringBuilder.Append("V:" + next.value + "  ");
                }
                return stringBuilder.ToString();
            }
        }
        /// <summary>
        /// A single lock is taken with Timeout.Infinite by every member, so callers block until it
        /// is free.
        /// </summary>
        private readonly ReaderWriterLock locker = new ReaderWriterLock();
        /// <summary>
        /// A null header is the only test for an empty queue. Dequeue leaves footer pointing at the
        /// last removed node, which is harmless because Enqueue resets both fields whenever header
        /// is null.
        /// </summary>
        private ConcurrentQueueElement header;
        private ConcurrentQueueElement footer;
        public int Count
        {
            get
            {
                this.locker.AcquireReaderLock(Timeout.Infinite);
                int result;
                try
                {
                    if (this.header == null)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = this.header.Size();
                    }
                }
                finally
                {
                    this.locker.ReleaseReaderLock();
                }
                return result;
            }
        }
        /// <summary>
        /// Remove matched entry
        /// </summary>
        /// <param name="item">Element to remove</param>
        /// <returns>Remove success</returns>
        public bool Remove(T item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item", "参数 item 为 null。");
            }
            this.locker.AcquireWriterLock(Timeout.Infinite);
            try
            {
                ConcurrentQueueElement concurrentQueueElement = this.header;
                while (concurrentQueueElement != null)
                {
                    // Uses the stored value's Equals and removes only the first match from the
                    // head; stored values are never null because Enqueue refuses null.
                    if (concurrentQueueElement.GetValue().Equals(item))
                    {
                        // Header and footer are moved before unlinking, because Remove clears the
                        // node's Prev and Next.
                        if (concurrentQueueElement == this.header)
                        {
                            this.header = concurrentQueueElement.Next;
                        }
                        if (concurrentQueueElement == this.footer)
                        {
                            this.footer = concurrentQueueElement.Prev;
                        }
                        concurrentQueueElement.Remove();
                        return true;
                    }
                    concurrentQueueElement = concurrentQueueElement.Next;
                }
            }
            finally
            {
                this.locker.ReleaseWriterLock();
            }
            return false;
        }
        /// <summary>
        /// Empty the queue
        /// </summary>
        public void Clear()
        {
            this.locker.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Dropping both ends discards the whole chain at once; the nodes are not unlinked
                // one by one.
                this.header = null;
                this.footer = null;
            }
            finally
            {
                this.locker.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// Determine whether the queue contains an element
        /// </summary>
        /// <param name="item">To determine elements</param>
        /// <returns>Contains Value</returns>
        public bool Contains(T item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item", "missing item");
            }
            this.locker.AcquireReaderLock(Timeout.Infinite);
            try
            {
                ConcurrentQueueElement concurrentQueueElement = this.header;
                while (concurrentQueueElement != null)
                {
                    if (concurrentQueueElement.GetValue().Equals(item))
                    {
                        return true;
                    }
                    concurrentQueueElement = concurrentQueueElement.Next;
                }
            }
            finally
            {
                this.locker.ReleaseReaderLock();
            }
            return false;
        }
        /// <summary>
        /// Out of the queue
        /// </summary>
        /// <returns></returns>
        public T Dequeue()
        {
            this.locker.AcquireWriterLock(Timeout.Infinite);
            T result;
            try
            {
                if (this.header == null)
                {
                    result = default(T);
                }
                else
                {
                    ConcurrentQueueElement header = this.header;
                    // Header advances first, and Remove then clears the new head's Prev. Example:
                    // for a queue holding A then B, header becomes B, B.Prev becomes null, and A
                    // is returned.
                    this.header = header.Next;
                    header.Remove();
                    result = header.GetValue();
                }
            }
            finally
            {
                this.locker.ReleaseWriterLock();
            }
            return result;
        }
        /// <summary>
        /// Add an element to the end of the queue
        /// </summary>
        /// <param name="item"></param>
        public void Enqueue(T item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item", "参数 item 为 null。");
            }
            this.locker.AcquireWriterLock(Timeout.Infinite);
            try
            {
                ConcurrentQueueElement concurrentQueueElement = new ConcurrentQueueElement(item);
                // For an empty queue the new node becomes both ends; otherwise it is appended
                // after the footer, which then moves to it.
                if (this.header == null)
                {
                    this.header = concurrentQueueElement;
                    this.footer = concurrentQueueElement;
                }
                else
                {
                    this.footer.Append(concurrentQueueElement);
                    this.footer = concurrentQueueElement;
                }
            }
            finally
            {
                this.locker.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// To check the elements in the queue header , Don't out of the queue
        /// </summary>
        /// <returns>Header element</returns>
        public T Peek()
        {
            this.locker.AcquireReaderLock(Timeout.Infinite);
            T result;
            try
            {
                if (this.header == null)
                {
                    result = default(T);
                }
                else
                {
                    result = this.header.GetValue();
                }
            }
            finally
            {
                this.locker.ReleaseReaderLock();
            }
            return result;
        }
        /// <summary>
        /// Queue into an array
        /// </summary>
        /// <returns>Array</returns>
        public T[] ToArray()
        {
            // The array is a snapshot taken under the reader lock, and later changes to the queue
            // do not appear in it.
            var lst = new System.Collections.Generic.List<T>();
            this.locker.AcquireReaderLock(Timeout.Infinite);
            try
            {
                ConcurrentQueueElement concurrentQueueElement = this.header;
                while (concurrentQueueElement != null)
                {
                    lst.Add(concurrentQueueElement.GetValue());
                    concurrentQueueElement = concurrentQueueElement.Next;
                }
                return lst.ToArray();
            }
            finally
            {
                this.locker.ReleaseReaderLock();
            }
        }
    }
}
