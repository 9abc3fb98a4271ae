/*
 * Chooses popup message texts from the device's language at startup and hands them out by message
 * id. Initialize asks the Android Java Locale class for the default locale's language name and
 * fills a string array indexed by eMessageIds; both getters copy chosen entries into new lists.
 * Initialize must run before either getter, since it creates the array.
 */
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------------------------------

public class Localization {

    /// <summary>
    /// kNumMessages is not a message: it counts the ids above it and sizes mMessages, so a new id
    /// goes before it and valid ids stop one short of it.
    /// </summary>
    public enum eMessageIds
    {
        kC2R3FortGate,
        kC5R1Hammer,
        kCheat1,
        kCheat2,
        kCheat3,
        kNumMessages
    }
    string[] mMessages;
    string mCurrSysLanguage;

    //----------------------------------------------------------------------
    public void Initialize()
    {
        AndroidJavaClass jcLocale = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject defloc = jcLocale.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject loc = jcLocale.GetStatic<AndroidJavaObject>("US");

        // The language name is rendered in US English, so the switch below compares against
        // "English" whatever language the device itself displays.
        mCurrSysLanguage = defloc.Call<string>("getDisplayLanguage", loc);
        UnityEngine.Debug.Log("Current detected language " + mCurrSysLanguage);

        mMessages = new string[ (int)eMessageIds.kNumMessages ];

        switch( mCurrSysLanguage )
        {
            case "English":

                mMessages[ (int)eMessageIds.kC2R3FortGate               ] = "Collect the key to gain access";                                           // 1033
                mMessages[ (int)eMessageIds.kC5R1Hammer                 ] = "Collect both keys to gain access";                                         // 1033
                mMessages[ (int)eMessageIds.kCheat1                     ] = "Only (exp) was gained with this completion!";                             // 1033
                mMessages[ (int)eMessageIds.kCheat2                     ] = "To increase special attack level and unlock next chapter";                 // 1033
                mMessages[ (int)eMessageIds.kCheat3                     ] = "replay this chapter from beginning and advance sequentially";              // 1033                            
            break;
            // Every language other than English gets the same placeholder text for every id.
            default:
                UnityEngine.Debug.LogWarning("This language is not supported by popup messages!");
                mMessages[ (int)eMessageIds.kC2R3FortGate               ] = "This language is not supported by popup messages!";
                mMessages[ (int)eMessageIds.kC5R1Hammer                 ] = "This language is not supported by popup messages!";
                mMessages[ (int)eMessageIds.kCheat1                     ] = "This language is not supported by popup messages!";
                mMessages[ (int)eMessageIds.kCheat2                     ] = "This language is not supported by popup messages!";
                mMessages[ (int)eMessageIds.kCheat3                     ] = "This language is not supported by popup messages!";
            break;
        }
    }

    //----------------------------------------------------------------------
    public List<string> GetLocalizedMessage( eMessageIds msgID )
    {
        List<string> messages = new List<string>();
        // Returns a one-item list holding the text for msgID; a fresh list is built on each call.
        messages.Add( mMessages[ (int)msgID ] );
        return messages;
    }

    //----------------------------------------------------------------------
    public List<string> GetLocalizedMessageList( eMessageIds firstID, eMessageIds secondID, eMessageIds thirdID )
    {
        // Returns the three texts in argument order; passing the same id twice repeats its text.
        List<string> messages = new List<string>();
        messages.Add( mMessages[ (int)firstID ] );
        messages.Add( mMessages[ (int)secondID ] );
        messages.Add( mMessages[ (int)thirdID ] );
        return messages;
    }

    //----------------------------------------------------------------------
}
