/*
 * Declares a trie of word sequences: Add takes a string array, prefix lookup returns matching
 * strings, and GetEnd returns another INestedTrie.
 */
using System.Collections.Generic;

namespace VELLATIA.BL.Interfaces
{
    public interface INestedTrie
    {
        void Add(string[] words);
        
        List<string> GetAllWithMatchingPrefix(string prefix);

        INestedTrie GetEnd();

        bool IsNotEmpty();
    }
}
