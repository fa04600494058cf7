using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class CommonUtils : MonoBehaviour 
{
	static private WWW pProfanityFilterGrabberWWW = null;

	static private string[] 	aProfanityList;
	static private bool 		bHaveProfanityList = false;
	static private int  		iProfanityListItems = 0;
	
	static private bool 		bProfanityListOutDated = false;
	static private DateTime 	tProfanityFileTime;
	
	/// <summary>
	/// Cache path for the downloaded word list; its modification time drives the weekly refresh in
	/// OnApplicationPause.
	/// </summary>
	static private string sProfanityFile = Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "/Documents/Profanity";


	/// <summary>
	/// Replaces the whole match with one star per character, so "abc" becomes "***" and the string
	/// length is kept.
	/// </summary>
	static private string StarCensoredMatch(Match m)
    {
        string word = m.Captures[0].Value;
        return new string('*', word.Length);
    }

    /// <summary>
    /// Returns the input unchanged until a list has been built; each pattern runs over the output
    /// of the previous one, in the length order set by BuildProfanityListFromString.
    /// </summary>
    static public string FilterStringForProfanity( string sSourceString )
	{
		string sReturnString = sSourceString;

		if( iProfanityListItems > 0 )
		{
			foreach( string sLine in aProfanityList )
			{
				sReturnString = Regex.Replace( sReturnString, sLine, 
							                   new MatchEvaluator(StarCensoredMatch), 
							                   RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			}
		}

		return sReturnString;
	}
	
	
	/// <summary>
	/// Expects one entry per line separated by "\r\n"; a file using bare "\n" ends up as a single
	/// entry.
	/// </summary>
	static void BuildProfanityListFromString( string sString )
	{
		aProfanityList = null;
		iProfanityListItems = 0;

		aProfanityList = Regex.Split( sString, "\r\n" );
		iProfanityListItems = aProfanityList.Length;
		
		
		// NOTE: sort the profanity list so that larger words are checked first.. 
		//       Disemvoweled larger words seem to otherwise get missed out..
		
		for( int i = 0; i < iProfanityListItems; i++ )
		{
			// Swaps whenever entry i is longer than entry j, which over both full passes leaves
			// the array ordered longest first.
			for( int j = 0; j < iProfanityListItems; j++ )
			{
				if( aProfanityList[i].Length > aProfanityList[j].Length )
				{
					string sTemp = aProfanityList[i]; 
					aProfanityList[i] = aProfanityList[j]; 
					aProfanityList[j] = sTemp;
				}
			}	
		}
		
		// tidy up the list
		int list_item = 0;
		// Drops entries that are a lone "*" and converts the rest to regex patterns in place;
		// the stale entries past list_item are then cut off.
		for( int i = 0; i < iProfanityListItems; i++ )
		{
			if( aProfanityList[i] != "*" )
			{
				aProfanityList[list_item] = ToRegexPattern( aProfanityList[i] );
				list_item ++;
			}
		}
		iProfanityListItems = list_item;
		Array.Resize( ref aProfanityList, list_item );
	}
	
    /// <summary>
    /// Escapes the entry first so only the wildcards below carry regex meaning; "f#*" becomes
    /// "f\d[A-Za-z0-9]".
    /// </summary>
    static string ToRegexPattern(string wildcardSearch)
    {
		string regexPattern = Regex.Escape(wildcardSearch);
		
		// replaces \#, \* and \?\? with digit / alphanumeric character classes
		if (regexPattern.IndexOf(@"\#") != -1 || regexPattern.IndexOf(@"\*") != -1 || regexPattern.IndexOf(@"\?\?") != -1)
		{
			regexPattern = regexPattern.Replace(@"\#", @"\d");
			regexPattern = regexPattern.Replace(@"\*", @"[A-Za-z0-9]");
			regexPattern = regexPattern.Replace(@"\?\?", @"[A-Za-z0-9]");
		}

		return regexPattern;
    }

    /// <summary>
    /// Greedy word wrap on single spaces. The +1 counts the joining space, so with iCharCount 10,
    /// "aaaa bbbb cccc" gives "aaaa bbbb\ncccc". A word longer than iCharCount still gets its own
    /// line, and a first word that doesn't fit starts the result with "\n".
    /// </summary>
    static public string WrapTextAtCharCount(string sSourceString, int iCharCount)
    {
    	char[] cSeperators = new char[]{' '};
    		
    	string[] aWords = sSourceString.Split(cSeperators);

    	string sResult = String.Empty;

    	// -1 so the first word, which has no joining space before it, may fill the line.
    	int iLineLength = -1;

		foreach( string s in aWords )
		{
			if( iLineLength + s.Length + 1 <= iCharCount )
			{
				if( sResult == String.Empty )
				{
					sResult = sResult + s;
				}
				else
				{
					sResult = sResult + " " + s;
				}
				iLineLength += s.Length + 1;
			}
			else
			{
				sResult = sResult + "\n" + s;
				iLineLength = s.Length;
			}
		}

    	return sResult;
    }


	public void Init()
	{

	}



	/// <summary>
	/// Polls the pending download once per frame, then decides whether to fetch a fresh list or
	/// load the cached file.
	/// </summary>
	public void Update()
	{
		if( pProfanityFilterGrabberWWW != null )
		{
			// A failed download is dropped, so with the list still outdated the next frame starts
			// a new request.
			if( pProfanityFilterGrabberWWW.error != null )
			{		
				// error grabbing profanity file..
				pProfanityFilterGrabberWWW = null;
			}
			else if( pProfanityFilterGrabberWWW.isDone == true )
			{
				// we got a file back..
				if( pProfanityFilterGrabberWWW.text.Length > 0 )
				{
					aProfanityList = null;
					iProfanityListItems = 0;
				
					// store downloaded file locally
					IOUtil.IOU_OpenFile( sProfanityFile, EIOUMode.IO_WRITE );
	    			IOUtil.IOU_WriteString( pProfanityFilterGrabberWWW.text );
	    			IOUtil.IOU_CloseFile();
	    			
	    			// load it back in. 
	            	BuildProfanityListFromString( pProfanityFilterGrabberWWW.text );
	    			
	    			bHaveProfanityList = true;
	    			bProfanityListOutDated = false;
				}
				
				// An empty response is discarded without touching the current list.
				pProfanityFilterGrabberWWW = null;
			}
		}
		
		if( bHaveProfanityList == false|| bProfanityListOutDated == true )
		{
			// do something about getting / updating the profanity list
			if( bProfanityListOutDated == true && SysInfoLibPlugin.SI_IsConnectedToWeb() == 1 )
			{
				// need to update local profanity list..
				if( pProfanityFilterGrabberWWW == null )
				{
					pProfanityFilterGrabberWWW = new WWW( SysInfoLibPlugin.SI_GetAsynchHostRoot(0) + "profanity" );
				}
			}
			else
			{
				// we don't seem to have a profanity list but are not connected to the web..
				if( IOUtil.IOU_FileExists( sProfanityFile ) == true )
				{
					IOUtil.IOU_OpenFile( sProfanityFile, EIOUMode.IO_READ );
					string sList = IOUtil.IOU_ReadString();
					IOUtil.IOU_CloseFile();
				
					// load it back in. 
	            	BuildProfanityListFromString( sList );
					
					bHaveProfanityList = true;
	    			bProfanityListOutDated = false;
				}
				else
				{
					// No cache yet: mark outdated so a download starts once a connection is
					// available.
					bProfanityListOutDated = true;
				}
			}
		}
	}
	

	public void OnApplicationPause( bool bPause )
	{
		if( bPause == false ) 
		{
			// if the file is over a week old - we need to start act as if its outdated
			
			if( IOUtil.IOU_FileExists( sProfanityFile ) == true )
			{
				DateTime current_date_time = DateTime.Now;
				DateTime file_date_time = IOUtil.IOU_GetFileModificationDateTime( sProfanityFile );
			
				// Days is whole days, so the list counts as outdated only from the eighth day on.
				if( current_date_time.Subtract( file_date_time ).Days > 7 )
				{
					bProfanityListOutDated = true;
				}
			}
			else
			{
				bProfanityListOutDated = true;
			}
		} 
	}
}
