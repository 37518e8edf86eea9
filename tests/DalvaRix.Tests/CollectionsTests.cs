/*
 * Tests two DalvaRix.Collections helpers. The first is a pair of extension methods on a
 * ConcurrentDictionary of Lazy values, which must run a value factory only once per key and return
 * the unwrapped value. The second is a queue class that can also remove and search for items
 * anywhere in it. Each test drives one object through a fixed sequence of calls and checks every
 * intermediate result.
 */
using System;
using System.Collections.Concurrent;
using DalvaRix.Collections;
using Xunit;

namespace DalvaRix.Tests
{
    public class ConcurrentDictionaryExtendTests
    {
        [Fact]
        public void GetOrAddSafe_And_AddOrUpdateSafe()
        {
            var dictionary = new ConcurrentDictionary<string, Lazy<int>>();
            int calls = 0;
            // calls counts the factory runs: the second GetOrAddSafe for "a" must return the
            // stored 1 without running the factory, so calls stays 1.
            Assert.Equal(1, dictionary.GetOrAddSafe("a", k => ++calls));
            Assert.Equal(1, dictionary.GetOrAddSafe("a", k => ++calls));
            Assert.Equal(1, calls);

            // The first call adds b as 10 through the add factory; the second applies the update
            // function to 10, giving 11, and the stored Lazy then holds 11 as well.
            Assert.Equal(10, dictionary.AddOrUpdateSafe("b", k => 10, (k, old) => old + 1));
            Assert.Equal(11, dictionary.AddOrUpdateSafe("b", k => 10, (k, old) => old + 1));
            Assert.Equal(11, dictionary["b"].Value);
        }
    }

    public class ConcurrentQueueTests
    {
        [Fact]
        public void EnqueueDequeuePeekRemoveContainsClear()
        {
            // The full name is needed because System.Collections.Concurrent, imported above, also
            // defines a ConcurrentQueue.
            var queue = new DalvaRix.Collections.ConcurrentQueue<string>();
            // An empty queue answers Dequeue and Peek with null rather than throwing.
            Assert.Null(queue.Dequeue());
            Assert.Null(queue.Peek());
            foreach (var item in new[] { "a", "b", "c", "d" })
            {
                queue.Enqueue(item);
            }
            Assert.Equal(4, queue.Count);
            Assert.Equal("a", queue.Peek());
            Assert.Equal("a", queue.Dequeue());
            // After a is dequeued the queue is b, c, d; removing c from the middle and d from the
            // end leaves b, and e then goes in behind it.
            Assert.True(queue.Remove("c"));
            Assert.True(queue.Remove("d"));
            Assert.False(queue.Remove("x"));
            queue.Enqueue("e");
            Assert.True(queue.Contains("e"));
            Assert.False(queue.Contains("c"));
            Assert.Equal(new[] { "b", "e" }, queue.ToArray());
            Assert.Equal(2, queue.Count);

            // Clear must leave the queue usable, so a later Enqueue gives a one-item queue.
            queue.Clear();
            Assert.Equal(0, queue.Count);
            Assert.Empty(queue.ToArray());
            queue.Enqueue("f");
            Assert.Equal(new[] { "f" }, queue.ToArray());
        }

        [Fact]
        public void NullItems_AreRefused()
        {
            var queue = new DalvaRix.Collections.ConcurrentQueue<string>();
            Assert.Throws<ArgumentNullException>(() => queue.Enqueue(null));
            Assert.Throws<ArgumentNullException>(() => queue.Remove(null));
            Assert.Throws<ArgumentNullException>(() => queue.Contains(null));
        }
    }
}
