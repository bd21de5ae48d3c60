/*
 * Swaps the texture on one material slot of a mesh or skinned mesh renderer, picked from TexName
 * by index. The texture is searched in the material manager, then in a loaded asset bundle named
 * asset_name, then loaded through Mgr.Loader; the same texture also goes into the emission slot
 * when that property name is set. In play mode the renderer's own material instance is edited; in
 * edit mode a cloned material replaces the slot in sharedMaterials.
 */
using UnityEngine;

public class ChangeMeshTex : ClassBase {
    public MeshRenderer Target = null;
    public SkinnedMeshRenderer Target2 = null;
    public int MatIndex=0;
    public string MatName;
    public string asset_name;
    public string shader_tex_name = "_MainTex";
    public string shader_emission_name = "_EmissionMap";
    public string[] TexName=null;

    public void Change(int no) {
        if (no < 0 || no >= TexName.Length) {
            UnityEngine.Debug.LogError("ChangeMeshTex Err!!");
            return;
        }
        // A null entry is a silent no-op, unlike an out-of-range index, which logs.
        if (TexName[no] == null) {
            return;
        }
        Texture tex = cGameMgr.Instance.mMaterialMgr.LoadTex(TexName[no], FilterMode.Point);
        if (tex == null) {
            System.Collections.Generic.List<AssetBundle> list = cGameMgr.Instance.mMaterialMgr.AssetBundleList;
            if (list != null) {
                int i=list.FindIndex(x => x.name == asset_name);
                if (i >= 0) {
                    tex = Mgr.Loader.LoadTex(list[i], TexName[no], FilterMode.Point);
                }
            }
            if (tex == null) {
                tex = Mgr.Loader.LoadTex(asset_name, TexName[no], FilterMode.Point);
            }
        }
        if (tex != null) {
            // A non-empty MatName overrides MatIndex with the first material of that name and
            // stores it, so a later call with no match reuses the last index.
            if (MatName != null && MatName.Length > 0) {
                Material[] mats = Target != null ? Target.materials : Target2.materials;
                for (int i = 0; i < mats.Length; i++) {
                    if (mats[i].name.CompareTo(MatName) == 0) {
                        MatIndex = i;
                        break;
                    }
                }
            }
            if (UnityEngine.Application.isPlaying) {
                if (Target != null) {
                    Target.materials[MatIndex].SetTexture(shader_tex_name, tex);
                } else if (Target2 != null) {
                    Target2.materials[MatIndex].SetTexture(shader_tex_name, tex);
                }
                // A name of length 0 or 1 skips the emission texture.
                if (shader_emission_name != null && shader_emission_name.Length > 1) {
                    if (Target != null) {
                        Target.materials[MatIndex].SetTexture(shader_emission_name, tex);
                    } else if (Target2 != null) {
                        Target2.materials[MatIndex].SetTexture(shader_emission_name, tex);
                    }
                }
            } else {
                Material mat = null;
                if (Target != null) {
                    mat = Instantiate(Target.materials[MatIndex]);
                } else if (Target2 != null) {
                    mat = Instantiate(Target2.materials[MatIndex]);
                }
                mat.SetTexture(shader_tex_name, tex);
                if (shader_emission_name != null && shader_emission_name.Length > 1) {
                    mat.SetTexture(shader_emission_name, tex);
                }
                Renderer r = Target != null ? (Renderer)Target : Target2;
                // sharedMaterials hands back a copy of the array, so it is written back to take
                // effect.
                Material[] mats = r.sharedMaterials;
                mats[MatIndex] = mat;
                r.sharedMaterials = mats;
            }
        } else {
            UnityEngine.Debug.LogError(asset_name + " " + TexName[no] + "LoadErr!!");
        }
    }
}
