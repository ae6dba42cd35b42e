/*
 * Stores phrases as a trie of tries, where a node that ends a word holds in End another NestedTrie
 * for the words that may follow it. Add descends one level per word. GetAllWithMatchingPrefix
 * moves the instance cursor (_index, _prefix) to a prefix and lists every completion below it.
 * GetEnd then returns the nested trie at that cursor, so the next word can be searched there.
 */
using VELLATIA.BL.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELLATIA.BL.Classes
{
    public class NestedTrie : INestedTrie
    {
        private NestedTrieNode<NestedTrie> _head;
        private NestedTrieNode<NestedTrie> _index;
        private StringBuilder _prefix;
        private List<string> _words;
        /// <summary>
        /// Shared End for the final word of a phrase; Add never inserts into it, so IsNotEmpty on
        /// it returns false.
        /// </summary>
        private static NestedTrie _emptyEnd = new NestedTrie();

        public NestedTrie()
        {
            _head = new NestedTrieNode<NestedTrie>();
            _index = _head;
            _prefix = new StringBuilder();
        }

        public bool IsNotEmpty()
        {
            if (_head != null && _head.Keys.Any() == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: adding ["to","be"] puts "to" in this trie, gives its last node a new nested
        /// trie, and stores "be" there marked with _emptyEnd.
        /// </summary>
        public void Add(string[] words)
        {
            NestedTrie tempTrie = this;
            NestedTrieNode<NestedTrie> tempIndex = _head;
            // Needs at least one word; an empty array makes words[-1] throw.
            int arrayLenght = words.Length - 1;
            for (int wordsIndex = 0; wordsIndex < arrayLenght; wordsIndex++)
            {
                tempIndex = tempTrie.AddAndReturnLastIndex(words[wordsIndex]);
                // The shared sentinel must be replaced by a private trie before any words are
                // added beneath it.
                if (tempIndex.End == null || tempIndex.End == _emptyEnd)
                {
                    tempIndex.End = new NestedTrie();
                }
                tempTrie = tempIndex.End;
            }
            tempIndex = tempTrie.AddAndReturnLastIndex(words[arrayLenght]);
            // An existing nested trie is kept, so adding a shorter phrase does not cut off longer
            // ones that continue from this word.
            if (tempIndex.End == null)
            {
                tempIndex.End = _emptyEnd;
            }
        }

        private NestedTrieNode<NestedTrie> AddAndReturnLastIndex(string word)
        {
            NestedTrieNode<NestedTrie> tempIndex = _head;
            foreach (char charKey in word)
            {
                tempIndex = tempIndex.GetValueByKeyAndCreateIfNotExists(charKey);
            }
            return tempIndex;
        }

        public List<string> GetAllWithMatchingPrefix(string prefix)
        {
            Clear();
            foreach (char charKey in prefix)
            {
                IncreaseIndexByChar(charKey);
            }
            return GetAllFromIndex();
        }

        private void Clear()
        {
            _prefix.Clear();
            _index = _head;
        }

        private void IncreaseIndexByChar(char ch)
        {
            if (_index != null)
            {
                // The lookup may rewrite ch to the stored case, so results use the stored
                // spelling; after a miss _index is null and later characters are ignored.
                _index = _index.GetValueByKey(ref ch);
                _prefix.Append(ch);
            }
        }

        private List<string> GetAllFromIndex()
        {
            _words = new List<string>();
            WordsSearcher(_index, new StringBuilder());
            return _words;
        }

        private void WordsSearcher(NestedTrieNode<NestedTrie> walker, StringBuilder infix)
        {
            if (walker == null)
            {
                return;
            }
            if (walker.End != null)
            {
                _words.Add(_prefix.ToString() + infix.ToString());
            }
            int i = 0;
            int max = walker.Keys.Count;
            foreach (char ch in walker.Keys)
            {
                i++;
                // Only the final child extends infix in place; every earlier sibling already got
                // its own copy, so no later branch sees the appended characters.
                if (i == max)
                {
                    infix.Append(ch);
                    var mkey = ch;
                    WordsSearcher(walker.GetValueByKey(ref mkey), infix);
                }
                else
                {
                    StringBuilder temp = new StringBuilder(infix.ToString());
                    temp.Append(ch);
                    var mkey = ch;
                    WordsSearcher(walker.GetValueByKey(ref mkey), temp);
                }
            }
        }

        /// <summary>
        /// Falls back to the sentinel when the prefix missed or ends inside a word, so callers
        /// never get null.
        /// </summary>
        public INestedTrie GetEnd()
        {
            if (_index != null)
            {
                if (_index.End != null)
                {
                    return _index.End;
                }
                else
                {
                    return _emptyEnd;
                }
            }
            else
            {
                return _emptyEnd;
            }
        }

    }
}
