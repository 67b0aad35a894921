// Stand-in for the engine's text plug-in (TextMesh Pro): a text component; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = string.Empty;
    }
}
