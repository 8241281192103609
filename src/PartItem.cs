/*
 * Holds data for one part button: its group, part id and selection image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartItem : MonoBehaviour
{
    public Image selectImage;
    public GameMode.GroupPart groupPart;
    public int id;
}
