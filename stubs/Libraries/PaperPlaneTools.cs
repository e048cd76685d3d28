// Stand-in for the PaperPlaneTools rate box: Show prints the box with the captions that were set
// on the RateBoxPrefabScript that was last initialized; asked before that, it shows once the box is
// initialized.
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        internal RateBoxPrefabScript box;
        internal bool pending;

        public void Show()
        {
            pending = box == null;
            if (pending) return;
            Debug.Log("Rate box: " + box.title + " | " + box.message + " | [" + box.rateButton + "] [" + box.postponeButton + "] [" + box.rejectButton + "]");
        }
    }

    public class RateBoxPrefabScript : MonoBehaviour
    {
        public string title, message, rateButton, postponeButton, rejectButton;

        public void Init()
        {
            RateBox.Instance.box = this;
            if (RateBox.Instance.pending) RateBox.Instance.Show();
        }
    }
}
