/*
 * Holds a participant's name, m_FBId value and score, all assigned by the constructor.
 */
using UnityEngine;

public class CParticipantData
{
    public string m_Name;
    public string m_FBId;
    public int m_Score;
    public CParticipantData(string _Name, string _FBId, int _Score)
    {
        m_Name = _Name;
        m_FBId = _FBId;
        m_Score = _Score;
    }
}
