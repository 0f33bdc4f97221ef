/*
 * Creates the DinoVRContext for its scene in Awake, passing itself as the context view.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dalreto.RoutineRunner;


public class DinoVRRoot : ContextView
{
    

    void Awake()
    {
        context = new DinoVRContext( this );
    }
}
