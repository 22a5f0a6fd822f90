// Stand-in for CloudsToy (Asset Store cloud renderer): only the two colours BonusView fades; nothing is drawn.
using UnityEngine;

public class CloudsToy : MonoBehaviour
{
    public Color MainColor = Color.white;
    public Color SecondColor = Color.white;
}
