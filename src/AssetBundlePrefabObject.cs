/*
 * Component on each pooled clone that lets the clone hand itself back to the server whose Rental
 * set the server field.
 */
using UnityEngine;
using SLua;

public class AssetBundlePrefabObject : MonoBehaviour
{
    public AssetBundlePrefabServer server;

    public void Release()
    {
        this.server.Release(this);
    }
}
