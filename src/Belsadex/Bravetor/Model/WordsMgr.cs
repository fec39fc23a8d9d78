/*
 * Keeps every configured word in a static dictionary keyed by id, filled by LoadWords and read
 * through GetWord.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Model
{
    public class WordsMgr
    {
        public static Dictionary<string, Word> words;

        public static void LoadWords(){
            // Each call discards the previous set; with no word config the dictionary stays empty.
            words = new Dictionary<string, Word>();

            JSON[] allWords = ConfigJSONReader.GetWords();

            if(allWords != null)
            {
                for(int i = 0; i < allWords.Length; i++)
                {
                    Word currentWord = new Word(allWords[i]);
                    // Dictionary.Add throws if two words share an id.
                    words.Add(currentWord.id, currentWord);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id; LoadWords must have run first.
        /// </summary>
        public static Word GetWord(string id){
            Word word = null;
            words.TryGetValue(id, out word);
            return word;
        }
    }
}
