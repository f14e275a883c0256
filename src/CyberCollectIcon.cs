/*
 * Component that holds one inspector-set UISprite field, filledSprite.
 */
using UnityEngine;

public class CyberCollectIcon : MonoBehaviour {
    
    public UISprite filledSprite;

}
