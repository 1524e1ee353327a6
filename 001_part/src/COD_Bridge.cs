/*
 * Controls a bridge's two end pieces during placement. GhostChange tints both with the valid or
 * invalid material, GhostRemove restores the normal material, and HideAll turns off only their
 * renderers. Flame emission is off while ghosted in either state and comes back on in GhostRemove.
 */
using System;
using UnityEngine;

[Serializable]
public class COD_Bridge : MonoBehaviour
{
    public Transform left;

    public Transform right;

    public Material tValid;

    public Material tInvalid;

    public Material tNormal;

    public ParticleSystem leftFlame;

    public ParticleSystem rightFlame;

    public virtual void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        int i = 0;
        while (i < vertices.Length)
        {
            // At start, pushes every mesh vertex 1.1 back along z and recomputes bounds for the
            // moved geometry.
            vertices[i].z = vertices[i].z - 1.1f;
            i++;
        }

        mesh.vertices = vertices;
        mesh.RecalculateBounds();
    }

    public virtual void GhostChange( bool valid )
    {
        if (valid)
        {
            left.renderer.material = tValid;
            right.renderer.material = tValid;
            leftFlame.particleSystem.enableEmission = false;
            rightFlame.particleSystem.enableEmission = false;
        }
        else
        {
            left.renderer.material = tInvalid;
            right.renderer.material = tInvalid;
            leftFlame.particleSystem.enableEmission = false;
            rightFlame.particleSystem.enableEmission = false;
        }
    }

    public virtual void HideAll()
    {
        left.renderer.enabled = false;
        right.renderer.enabled = false;
    }

    public virtual void GhostRemove()
    {
        left.renderer.material = tNormal;
        right.renderer.material = tNormal;
        leftFlame.particleSystem.enableEmission = true;
        rightFlame.particleSystem.enableEmission = true;
    }
}
