/*
 * Holds one Rigidbody per direct child and, on Eject, unparents, activates and launches each with
 * the given velocity plus random scatter and a lift of 2 up, all scaled by ejectForce.
 */
using UnityEngine;

public class PropEjector : MonoBehaviour
{
  public float ejectForce = 1;
  public float scatterForce = 5;

  Transform[] propRoots;
  Rigidbody[] propRBs;
  

  void Awake()
  {
    propRoots = new Transform[transform.childCount];
    propRBs = new Rigidbody[transform.childCount];
    for (int i = 0; i < transform.childCount; i++)
    {
      propRoots[i] = transform.GetChild(i);
      // The true argument lets this find a Rigidbody on an inactive object, which Eject later
      // activates.
      propRBs[i] = propRoots[i].GetComponentInChildren<Rigidbody>(true);
    }
  }


  public void Eject(Vector3 velocity)
  {
    for (int i = 0; i < propRBs.Length; i++)
    {
      propRBs[i].transform.parent = null;
      propRBs[i].gameObject.SetActive(true);
      propRBs[i].isKinematic = false;
      // With scatterForce 5, x lies in [-5, 5], y in [0, 5] and z is 0.
      var scatter = new Vector3(Random.Range(-scatterForce, scatterForce), scatterForce*Random.value, 0);
      propRBs[i].velocity = (velocity+scatter+Vector3.up*2)*ejectForce;
    }
  }
}
