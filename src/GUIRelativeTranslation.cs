/*
 * Each frame, and in edit mode as well, places this object at the target widget's size scaled
 * component-wise by translationFactor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIRelativeTranslation : MonoBehaviour
{
    public Vector3 translationFactor;

    [SerializeField]
    private UIWidget translationTarget;
    private void LateUpdate()
    {
        if (translationTarget == null)
        {
            return;
        }

        // For example, a factor of (0.5, -0.5, 0) on a 200×100 widget gives (100, -50, 0).
        transform.localPosition = Vector3.Scale(translationFactor, translationTarget.localSize);
    }
    private void OnDisable()
    {
        LateUpdate();
    }
}
