using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

[System.Serializable]
public class Lexicon : MonoBehaviour 
{
	/// <summary>
	/// These static tables act as sets shared by every instance; the stored 1 is only a
	/// placeholder.
	/// </summary>
	public static Hashtable lexicon = new Hashtable();
	
	public static Hashtable badWords = new Hashtable();
	
	public static Hashtable badWordPhrases = new Hashtable();
	
	public static string[] killStrings;
	
	public static string punctuationPattern = @"\p{P}";

	public static Regex punctuationRegex= new Regex(punctuationPattern);

	public static string filteredStr = "???";

	public static bool lexiconLoaded = false;
	
	public static bool badwordsLoaded = false;
	
	public static bool lexiconIsLoaded()
	{
		return lexiconLoaded;	
	}
	
	public static bool badIsLoaded()
	{
		return badwordsLoaded;
	}
	
	public static void Populate(string rawFile)
	{
		string[] lines = rawFile.Split(","[0]);
		foreach(string entry in lines)
			AddEntry(entry);
		
		lexiconLoaded = true;
	}
	
	public static void PopulateBadWords(string rawFile)
	{
		// Entries containing a space go whole into badWordPhrases, without lowercasing or newline
		// stripping.
		string[] lines = rawFile.Split(","[0]);
		foreach(string entry in lines)
		{
			// Handle phrases
			if(entry.Contains(" "))
				badWordPhrases[entry] = 1;
			
			else
				AddBadWordEntry(entry);
		}
		
		badwordsLoaded = true;
	}
	
	public static void PopulateKillStrings(string[] ks)
	{
		killStrings = ks;	
	}
	
	public static void AddEntry(string entry)
	{	
		entry = entry.ToLower();
		
		// Strip new lines
		entry = entry.Replace("\n", string.Empty);
		string[] words = entry.Split(" "[0]);

		foreach(string word in words)
		{
			if(word != string.Empty)
				lexicon[word] = 1;
		}
	}

	public static void AddBadWordEntry(string entry)
	{	
		entry = entry.ToLower();
		
		// Strip new lines
		entry = entry.Replace("\n", string.Empty);
		string[] words = entry.Split(" "[0]);

		foreach(string word in words)
		{
			if(word != string.Empty)
				badWords[word] = 1;
		}
	}

	/// <summary>
	/// PopulateKillStrings must run first, because a foreach over a null killStrings throws. Each
	/// kept word is followed by a space, so the result ends with one; empty tokens are dropped.
	/// </summary>
	public static string Filter(string msg, string[] endings)
	{
		// Pre-empt against problem words
		msg = msg.Replace("a s s", filteredStr);
		
		string[] words = msg.Split(" "[0]);

		string finalMsg = string.Empty;

		string curWord = null;
		
		foreach(string rawWord in words)
		{
			string word = rawWord.Replace("\n", string.Empty);
			if(word != string.Empty)
			{
				// Lookups use this lowercase form, taken before kill strings are removed, so kill
				// strings only change the output text.
				string current = word.ToLower();
				curWord = string.Empty;
				
				// first filter out any undesirable characters
				foreach(string kill in killStrings)
					word = word.Replace(kill, string.Empty);
				
				// First, is the word there outright?
				if(lexicon.ContainsKey(Regex.Replace(current, punctuationPattern, string.Empty))) curWord = word;
				
				// If the word wasn't in the dictionary, check tense
				else
				{
					foreach(string end in endings)
					{
						// "-ING"
						if(lexicon.ContainsKey(Regex.Replace(current, end + punctuationPattern, string.Empty)) ||
							// "-ED" where original ends in "E"
						   lexicon.ContainsKey(Regex.Replace(current, end + "$", string.Empty) + "e") ||
						 	// "-ED" where original doesn't end in "E"
						   lexicon.ContainsKey(Regex.Replace(current, end + "$", string.Empty)))	
						
							// BUT don't let the filter filter the "ed" in a swear word (e.g. "fucked"
							if(!badWords.ContainsKey(Regex.Replace(current, punctuationPattern, string.Empty)))
							{
								curWord = word;
								break;
							}
					}
				}
				
				// Default to filtered
				if(curWord == string.Empty) curWord = filteredStr;
				
				finalMsg  = finalMsg + curWord + " ";
			}
		}
		
		return finalMsg;
	}
	
	// No spaces means only one word (or caught well enough)
	public static bool ValidSingleWordNoSpace(string nm)
	{
		if(nm.Contains(" "))
			return false;
		
		else
		{
			string low = nm.ToLower();
			
			// Any bad word found as a substring rejects the name, regardless of case; phrases
			// aren't checked.
			foreach(DictionaryEntry bw in badWords)
			{
				if(low.Contains(((string) bw.Key).ToLower()))
					return false;
			}
			
			return true;
		}
	}
	
	public static string FilteredName(string nm)
	{
		// truncate the name if it's too long
		nm = (nm.Length <= 8) ? nm : nm.Substring(0, 8);
		
		// filter bad words
		nm = (ValidSingleWordNoSpace(nm)) ? nm : "*NONAME*";
		
		return nm;
	}

	public static bool ValidPlayerName(string nm)
	{
		// no filtering criteria anymore
		return ValidSingleWordNoSpace(nm);
	}

	public static bool ValidGameName(string nm)
	{
		// look for punctuation in the name
		Match m = punctuationRegex.Match(nm);
		bool validEntry = (ValidSingleWordNoSpace(nm));

		// additional constraints for the recognition of a game room name
		if (validEntry) validEntry = !m.Success;

		// does not contain a name trip code
		if (validEntry) validEntry = !nm.Contains("$");

		return validEntry;
	}

	/// <summary>
	/// Returns only the words found in badWords, each followed by a space, or an empty string if
	/// none are found.
	/// </summary>
	public static string FilterBadWord(string msg)
	{
		
		string[] words = msg.Split(" "[0]);

		string filteredMsg = string.Empty;
		
		foreach(string rawWord in words)
		{
			string word = rawWord.Replace("\n", string.Empty);
			string w = word.ToLower();

			if (badWords.ContainsKey(Regex.Replace(w, punctuationPattern, string.Empty))) filteredMsg += word + " ";

		}
		
		return filteredMsg;
	}
}
