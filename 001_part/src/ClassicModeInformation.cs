/*
 * Tracks how many players take part in classic mode and the name of each, up to a fixed maximum.
 * The constructor gives every slot a default "Player N" name and then adds two players, so the
 * count starts at 2. RemovePlayer never takes the count below 2.
 */
using System;

[Serializable]
public class ClassicModeInformation
{
    public int m_numberPlayers;

    public string[] m_playerNames;

    /// <summary>
    /// The name array is sized from this value in the constructor, so changing it later does not
    /// resize arrays that already exist.
    /// </summary>
    public static int MAXIMUM_NUMBER_PLAYERS = 4;

    public ClassicModeInformation()
    {
        m_numberPlayers = 0;
        m_playerNames = new string[ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS];
        for (int i = 0; i < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS; i = checked(i + 1))
        {
            m_playerNames[i] = Boo.Lang.Runtime.RuntimeServices.op_Addition("Player ", checked(i + 1));
        }

        AddPlayer();
        AddPlayer();
    }

    public virtual int GetNumberPlayers()
    {
        return m_numberPlayers;
    }

    public virtual string GetPlayerName(int index)
    {
        return m_playerNames[index];
    }

    public virtual void SetPlayerName(int index, string name)
    {
        m_playerNames[index] = name;
    }

    public virtual void Initialise()
    {
    }

    public virtual void AddPlayer()
    {
        if (m_numberPlayers < ClassicModeInformation.MAXIMUM_NUMBER_PLAYERS)
        {
            // Adding a player resets that slot to its default name, so a name set before a removal
            // is lost. For example, with 2 players, slot 2 becomes "Player 3".
            m_playerNames[m_numberPlayers] = Boo.Lang.Runtime.RuntimeServices.op_Addition("Player ", checked(m_numberPlayers + 1));
            m_numberPlayers = checked(m_numberPlayers + 1);
        }
    }

    public virtual void RemovePlayer()
    {
        if (m_numberPlayers > 2)
            m_numberPlayers = checked(m_numberPlayers - 1);
    }

}
