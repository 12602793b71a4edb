using System.Reflection;
using UnityEngine;

public static class BuddyUtil
{
    private const string PrefabPath = "BuddyRunPrefab";

    /// <summary>
    /// Orthographic camera that renders only `layer`.
    /// </summary>
    public static Camera CreateCamera(string camName, CameraClearFlags clearFlag, int layer, int depth, float ortho, Transform parent)
    {
        GameObject camObj = new GameObject(camName);
        camObj.transform.parent = parent;
        camObj.transform.localPosition = Vector3.zero;
        camObj.layer = layer;

        Camera cam = camObj.AddComponent<Camera>();
        cam.clearFlags = clearFlag;
        cam.cullingMask = 1 << layer;
        cam.orthographic = true;
        cam.orthographicSize = ortho;
        // A negative near plane also draws objects slightly behind the camera.
        cam.nearClipPlane = -10.0f;
        cam.farClipPlane = 100.0f;
        cam.depth = depth;
        cam.useOcclusionCulling = false;
        cam.hdr = false;
        return cam;
    }

    public static Material CreateMaterial(string name, string shader, Texture2D texture, float xtiling = 1.0f, float ytiling = 1.0f, bool notReplace = false)
    {
        CreatePrefabDirectory();

        Shader _shader = Shader.Find(shader);

        Material mtrl = new Material(_shader);
        mtrl.mainTexture = texture;
        mtrl.SetTextureScale("_MainTex", new Vector2(xtiling, ytiling));
        SavePrefab(mtrl, name + ".mat");    

        return mtrl;
    }

    /// <summary>
    /// (x, y) is the top-left corner; the quad spans w to the right and h downward, with UVs from
    /// (0,0) to (uw,vh).
    /// </summary>
    public static GameObject CreateQuadObject(string name, string meshName, Transform parent, Material mtrl, float x, float y, float z, float w, float h, float uw, float vh, int layer = -1)
    {
        GameObject gameObj = CreateGameObject(name, parent, true, null, layer, null, false);

        Mesh mesh = CreateMesh(meshName + "Mesh", new[]{ new Vector3(x, y, z)
                                                , new Vector3(x+ w, y, z)
                                                , new Vector3(x, y - h, z)
                                                , new Vector3(x + w, y - h, z)}
                            , new[] { new Vector3(0, 0, -1)
                                    , new Vector3(0, 0, -1)
                                    , new Vector3(0, 0, -1)
                                    , new Vector3(0, 0, -1)}
                            , new[] { new Vector2(0, vh)
                                    , new Vector2(uw, vh)
                                    , new Vector2(0, 0)
                                    , new Vector2(uw, 0) }
                            , new[] { 0, 1, 2, 3, 2, 1});

       MeshRenderer mr = gameObj.AddComponent<MeshRenderer>();
       mr.sharedMaterial = mtrl;
       MeshFilter mf = gameObj.AddComponent<MeshFilter>();
       mf.sharedMesh = mesh;

       return gameObj;
    }

    public static GameObject CreateLineObject(string name, Transform parent, Material mtrl, float thickness, Vector3[] vertices, int layer = -1)
    {
        GameObject gameObj = CreateGameObject(name, parent, true, null, layer, null, false);
        LineRenderer lr = gameObj.AddComponent<LineRenderer>();
        lr.sharedMaterial = mtrl;
        lr.SetVertexCount(vertices.Length);
        for (int i = 0; i < vertices.Length; i++)
        {
            lr.SetPosition(i, vertices[i]);
        }
        lr.SetWidth(thickness, thickness);

        return gameObj;
    }

    public static Mesh CreateMesh(string name, Vector3[] vertices, Vector3[] normals, Vector2[] uvs, int[] indices, string path = "")
    {
        if (string.IsNullOrEmpty(path))
        {
            CreatePrefabDirectory();
        }

        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.SetTriangles(indices, 0);
        // SavePrefab returns null here, so this method returns null.
        return SavePrefab(mesh, name + ".asset", path) as Mesh;
    }

    /// <summary>
    /// layer -1 copies the parent's layer, 0 or more sets that layer, and -2 or less leaves the
    /// layer unchanged.
    /// </summary>
    public static GameObject CreateGameObject(string name, Transform parent, bool resetTrs, GameObject sourcePrefab = null, int layer = -1, Sprite sprite = null, bool duplicateMtrl = false)
    {
        // With sourcePrefab the object is a clone; otherwise it is an empty GameObject.
        GameObject gameObj = (sourcePrefab == null ? new GameObject() : Object.Instantiate(sourcePrefab) as GameObject) as GameObject;
        gameObj.name = name;
        gameObj.transform.parent = parent;
        if (resetTrs)
        {
            gameObj.transform.localScale = Vector3.one;
            gameObj.transform.localRotation = Quaternion.identity;
            gameObj.transform.localPosition = Vector3.zero;
        }
        if (layer > -2)
        {
            if (parent != null)
            {
                gameObj.layer = parent.gameObject.layer;
            }
            if (layer >= 0)
            {
                gameObj.layer = layer;
            }
        }
        if (sprite != null)
        {
            if (gameObj.GetComponent<Renderer>() == null)
            {
                gameObj.AddComponent<SpriteRenderer>();
            }
            ((SpriteRenderer)gameObj.renderer).sprite = sprite;
        }
        // Gives this object its own material copy, so later edits do not touch other users of the
        // shared one.
        if (duplicateMtrl)
        {
            Renderer ren = gameObj.GetComponent<Renderer>();
            if (ren != null)
            {
                Material mtrl = ren.sharedMaterial;
                if (mtrl != null)
                {
                    mtrl = Object.Instantiate(mtrl) as Material;
                    ren.sharedMaterial = mtrl;
                }
            }
        }
        return gameObj;
    }

    /// <summary>
    /// Null on either side does nothing; otherwise the child is snapped to the parent's origin.
    /// </summary>
    public static void SetParent(Transform parent, Transform child, bool resetScale = true)
    {
        if (parent == null || child == null)
        {
            return;
        }
        child.parent = parent;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        if (resetScale)
        {
            child.localScale = Vector3.one;
        }
    }

    private static void CreatePrefabDirectory()
    {
       
    }

    private static Object SavePrefab(Object obj, string name, string path = "")
    {
        return null;
    }

    /// <summary>
    /// Copies public fields only; properties and private fields are not copied.
    /// </summary>
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    /// <summary>
    /// Adds a T2 and copies T's public fields onto it; each field must also exist on T2.
    /// </summary>
    public static T2 CopyComponent<T, T2>(T original, GameObject destination) where T : Component, new() where T2 : Component
    {
        System.Type type = typeof(T2);
        Component copy = destination.AddComponent(type);
        System.Reflection.FieldInfo[] fields = original.GetType().GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            type.GetField(field.Name).SetValue(copy, field.GetValue(original));
        }
        return copy as T2;
    }

    /// <summary>   
    /// Find intersection point of two lines 
    /// </summary>  
    /// <param name="p1">Line1 start position</param>  
    /// <param name="p2">Line1 end(next) position</param>  
    /// <param name="p3">Line2 start posistion</param>  
    /// <param name="p4">Line2 end(next) position</param>  
    public static bool LineIntersection2D(out Vector2 intersection, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {  
        // A zero denominator means the lines are parallel or the same line.
        float denominator = (p1.x - p2.x) * (p3.y - p4.y) - (p1.y - p2.y) * (p3.x - p4.x);  
        if(Mathf.Abs(denominator) <= float.Epsilon)  
        {  
            intersection = Vector2.zero;  
            return false;  
        }  
  
        // Works on infinite lines, so the point may lie outside both segments.
        float det12 = p1.x * p2.y - p1.y * p2.x;  
        float det34 = p3.x * p4.y - p3.y * p4.x;  
        intersection.x = ((p3.x - p4.x) * det12 - (p1.x - p2.x) * det34) / denominator;  
        intersection.y = ((p3.y - p4.y) * det12 - (p1.y - p2.y) * det34) / denominator;  
  
        return true;  
    }  
  
    //Vector2 rotation for radian angle.  
    public static Vector2 Vector2Rotation(this Vector2 v, float radian)  
    {  
        Vector2 v_ret = new Vector2();  
  
        float cosVal = Mathf.Cos(radian);  
        float sinVal = Mathf.Sin(radian);  
        v_ret.x = (v.x * cosVal) - (v.y * sinVal);  
        v_ret.y = (v.y * cosVal) + (v.x * sinVal);  
        return v_ret;  
    }  
}
