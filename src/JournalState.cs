/*
 * Serializable list of journal entries, each a UTC time and a message; FirstInit does nothing.
 */
using System.Collections.Generic;

[System.Serializable]
public class JournalState
{
	[System.Serializable]
	public class JournalEntry
	{
		public long timeUtc;
		public string message;
	}

	public List< JournalEntry > journalEntries = new List< JournalEntry >();

	public void FirstInit()
	{
	}
}
