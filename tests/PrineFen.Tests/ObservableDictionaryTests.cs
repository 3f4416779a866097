/*
 * Checks that ObservableDictionary raises CollectionChanged for adds and removes made both by key
 * and by key-value pair.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using PrineFen.Interfaces.Plugins;
using Xunit;

namespace PrineFen.Tests
{
    public class ObservableDictionaryTests
    {
        [Fact]
        public void AddAndRemoveNotifyAListenerInsteadOfThrowing()
        {
            var dictionary = new ObservableDictionary<string, int>();
            var actions = new List<NotifyCollectionChangedAction>();
            dictionary.CollectionChanged += (s, e) => actions.Add(e.Action);
            var pair = new KeyValuePair<string, DictValue<int>>("b", new DictValue<int>());

            dictionary.Add("a", new DictValue<int>());
            dictionary.Add(pair);
            Assert.True(dictionary.Remove(pair));
            Assert.True(dictionary.Remove("a"));

            // One event per call: two adds and two removes give four, and both removes return
            // true.
            Assert.Equal(4, actions.Count);
            Assert.Empty(dictionary);
        }
    }
}
