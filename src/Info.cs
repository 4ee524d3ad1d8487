/*
 * An empty MonoBehaviour; attaching it to an object adds no behaviour.
 */
using UnityEngine;

public class Info : MonoBehaviour
{
    
}
