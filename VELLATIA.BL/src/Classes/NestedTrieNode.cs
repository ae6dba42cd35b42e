/*
 * Node of a character trie whose children sit in a SortedDictionary keyed by char, so Keys come
 * back in ascending char order, and End carries a payload marking that a word stops here.
 * Insertion matches keys exactly, while lookup falls back across letter case.
 */
using System;
using System.Collections.Generic;

namespace VELLATIA.BL.Classes
{
    public class NestedTrieNode<T>
    {
        private SortedDictionary<char, NestedTrieNode<T>> _children;
        private T _end;

        public SortedDictionary<char, NestedTrieNode<T>>.KeyCollection Keys
        {
            get
            {
                return _children.Keys;
            }
        }

        public T End
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }

        public NestedTrieNode()
        {
            _children = new SortedDictionary<char, NestedTrieNode<T>>();
        }

        public NestedTrieNode<T> GetValueByKeyAndCreateIfNotExists(char key)
        {
            if (_children.ContainsKey(key) == false)
            {
                _children.Add(key, new NestedTrieNode<T>());
            }
            return _children[key];
        }

        /// <summary>
        /// Tries the exact key, then its lower-case and upper-case forms, and writes the matched
        /// form back into key; with only child 'A', key 'a' returns that child and becomes 'A'.
        /// Returns null when none match.
        /// </summary>
        public NestedTrieNode<T> GetValueByKey(ref char key)
        {
            if (_children.ContainsKey(key) == true)
            {
                return _children[key];
            }
            else
            {
                if (_children.ContainsKey(char.ToLower(key)) == true)
                {
                    key = char.ToLower(key);
                    return _children[key];
                }
                else
                {
                    if (_children.ContainsKey(char.ToUpper(key)) == true)
                    {
                        key = char.ToUpper(key);
                        return _children[key];
                    }
                }
                return null;
            }
        }

    }
}
