/*
 * Keeps one persistent root object that owns the ApplicationContext across scene loads and sets
 * the default frame rate to 40.
 */
using System;
using System.Linq;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using Dalreto.Framework.FSM;
using Dalreto.Framework;

namespace Dalreto.Application
{
public class ApplicationRoot : StateMachineRoot
{
    public ApplicationRoot ()
    {
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // check for previously instantiated root, we dont want any duplicates
        if( FindObjectsOfType<ApplicationRoot>().Length > 1 ){
            // A root that arrives with a later-loaded scene finds the persistent one, destroys
            // itself and returns before building a second context.
            Destroy(gameObject);
            return;
        }
        context = new ApplicationContext(this);

        UnityEngine.Application.targetFrameRate = 40;
    }

    private int CollectedDinos()
    {

        // The empty path loads every Dino asset in all Resources folders; the result is how many
        // of them report IsUnlocked.
        Dino[] dinos = Resources.LoadAll<Dino>(string.Empty);

        return dinos.Count(d => d.IsUnlocked);
    }
}
}
