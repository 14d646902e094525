// Stand-in for the CurvedUI plug-in's canvas settings component; the code only holds a reference.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour { }
}
