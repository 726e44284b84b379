/*
 * On wake, turns each vertex of this object's mesh half a turn about its local up axis and
 * recalculates the normals, so the mesh faces the other way.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]

public class RotatePivot180 : MonoBehaviour {
  
  private Quaternion Rotation;

  void Awake () {
    Rotation = Quaternion.AngleAxis(180,Vector3.up);
    Mesh mesh = GetComponent<MeshFilter>().mesh;
    Vector3[] vertices = mesh.vertices;
    // Rotate the mesh in local space
    for (int i=0;i<vertices.Length;i++) {
      vertices[i] = Rotation * vertices[i];
      mesh.vertices = vertices;
      mesh.RecalculateNormals();
    }
  }
  
 }
