/*
 * Instantiates one prop prefab as a child at its own origin, its name chosen by the axiom from the
 * prop rules under the current theme's state flags. Generate runs in Awake. It does nothing if a
 * prop already exists, the rules give no symbol or no prefab loads. TearDown destroys the prop so
 * Generate can run again.
 */
using UnityEngine;
using System;

public class RuleProp : MonoBehaviour {
    public Mesh gizmoMesh;
    public string axiom;
    GameObject prop;

    [NonSerialized]
    public bool isBaked;

    void Awake() {
        Generate();
    }

    void OnEnable() {
        if (prop != null && !prop.activeSelf)
            prop.SetActive(true);
    }

    public void Generate() {
        if (prop != null)
            return;
        GenerationRules rules = WorldBuilder.GetPropRules();
        int flags = rules.GetLogicState(ThemeInfo.current.stateFlags);
        SequenceProducer producer = new SequenceProducer(rules, axiom, null, flags);
        string propName = producer.GetNextSymbol();
        if (propName == null) 
            return;
        // The shared Common folder is tried first, then the props under Global.ResourceRoot.
        var prefab = Resources.Load<GameObject>("Common/Props/" + propName);
        if (prefab == null) {
            prefab = Resources.Load<GameObject>(Global.ResourceRoot + "/Props/" + propName);
            if (prefab == null)
                return;
        }
        prop = Instantiate(prefab);
        prop.transform.SetParent(transform, false);
        prop.transform.localPosition = Vector3.zero;
        prop.transform.localRotation = Quaternion.identity;
        prop.SetActive(true);
    }

    public void TearDown() {
        if (prop != null) {
            Destroy(prop);
            prop = null;
        }
    }
}
