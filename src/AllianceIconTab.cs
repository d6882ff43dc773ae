/*
 * Switches a tab to its active look: it swaps the image sprite, makes the button interactable and
 * sets its disabled tint to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceIconTab : MonoBehaviour
{
    [SerializeField] private Sprite m_activeSprite;

    public void Activate()
    {
        GetComponent<Image>().sprite = m_activeSprite;
        var button = GetComponent<Button>();
        button.interactable = true;
        var colorBlock = button.colors;
        colorBlock.disabledColor = Color.white;
        button.colors = colorBlock;
    }
}
