/*
 * Base for reel symbols: by default it has no pay data and is neither wild nor scatter.
 */
using UnityEngine;

public class CSymbolBase : MonoBehaviour
{
    public virtual CPayData[] GetPayData()
    {
        return null;
    }

    public virtual bool IsWild()
    {
        return false;
    }

    public virtual bool IsScatter()
    {
        return false;
    }
}
