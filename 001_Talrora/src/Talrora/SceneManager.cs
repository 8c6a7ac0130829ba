/*
 * Moves between Unity scenes and keeps a stack of SceneInfo records so a pushed scene can be left
 * again. PushScene and PopScene replace the loaded level. PushSceneAdd loads the next scene on top
 * and switches off the previous scene's objects, which PopSceneSub switches back on before
 * destroying the added scene's root. GoToScene clears the stack, and each navigation call stores
 * its options argument in sceneOptions.
 */
using MeldavelMC.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Talrora
{
    public class SceneManager
    {
        private class SceneInfo
        {
            /// <summary>
            /// Null until SaveActiveGameObject finds the scene root; it then holds exactly the
            /// objects that method switched off.
            /// </summary>
            private List<GameObject> actives;

            public SceneInfo(string _sceneName, string _nextScene)
            {
                sceneName = _sceneName;
                nextSceneName = _nextScene;
            }

            public string sceneName { get; private set; }

            public string nextSceneName { get; private set; }

            public void SaveActiveGameObject()
            {
                // Expects the scene's objects to sit under a root GameObject named after the
                // scene; if none is found nothing is saved, and LoadActiveGameObject later
                // restores nothing.
                GameObject scene = GameObject.Find(sceneName);
                if (scene != null)
                {
                    // activeが残っているゲームオブジェクトをリストに入れてオフにしておく
                    actives = new List<GameObject>();
                    Transform[] transforms = scene.GetComponentsInChildren<Transform>();
                    foreach (Transform child in transforms)
                    {
                        if (child.gameObject.active)
                        {
                            actives.Add(child.gameObject);
                            child.gameObject.active = false;
                        }
                    }
                }
            }

            public void LoadActiveGameObject()
            {
                // SaveActiveGameObjectでリストに入れたゲームオブジェクトをオンにして、リストをクリアする
                if (actives != null)
                {
                    foreach( GameObject child in actives)
                    {
                        child.active = true;
                    }
                }
                // Dropping the list makes a second call restore nothing.
                actives = null;
            }

            private class ActiveGameObject
            {
                private List<GameObject> objs;
            }
        }

        private readonly List<SceneInfo> sceneStacks = new List<SceneInfo>();

        public void GoToScene(string sceneName, Hashtable options = null)
        {
            // With the stack cleared, PopScene and PopSceneSub return false until something is
            // pushed again.
            sceneStacks.Clear();
            sceneOptions = options;
            Application.LoadLevel(sceneName);

            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
        }

        public void PushScene(string sceneName, Hashtable options = null)
        {
            // Records the scene being left as the return target, plus the entered scene, whose
            // root PopSceneSub later finds by name.
            SceneInfo info = new SceneInfo(Application.loadedLevelName, sceneName);
            ListHelper.Push(sceneStacks, info);

            // Overwritten even with null, so earlier options never carry into the new scene.
            sceneOptions = options;
            Application.LoadLevel(sceneName);

            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
        }

        public bool PopScene(Hashtable options = null)
        {
            if (sceneStacks.Count <= 0)
            {
                return false;
            }

            SceneInfo info = ListHelper.Pop(sceneStacks);

            sceneOptions = options;
            Application.LoadLevel(info.sceneName);

            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
            return true;
        }

        public bool GoToRoot(Hashtable options = null)
        {
            // Needs at least two entries. The loop empties the stack and keeps the final record
            // popped, and that record's sceneName is loaded through PushScene, which leaves one
            // new entry pointing back at the current level.
            if (sceneStacks.Count <= 1)
            {
                return false;
            }
            // すべてのシーンのゲームオブジェクトを解放
            SceneInfo info = null;
            while(sceneStacks.Count > 0)
            {
                info = ListHelper.Pop(sceneStacks);
            }

            PushScene(info.sceneName, options);
            return true;
        }

        public void AddScene(string sceneName)
        {
            // Additive loads and SubScene leave the stack and sceneOptions untouched.
            Application.LoadLevelAdditive(sceneName);

            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
        }

        public void SubScene(string sceneName)
        {
            GameObject scene = GameObject.Find(sceneName);
            if (scene != null)
            {
                Object.Destroy(scene);
            }
            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
        }

        public Hashtable sceneOptions {get; private set;}

        // シーンの追加
        public void PushSceneAdd(string sceneName, Hashtable options = null)
        {
            SceneInfo info = new SceneInfo(Application.loadedLevelName, sceneName);
            ListHelper.Push(sceneStacks, info);

            sceneOptions = options;
            // After this additive load, SaveActiveGameObject switches off the previous scene's
            // active objects and keeps them for PopSceneSub.
            Application.LoadLevelAdditive(sceneName);

            // 今のゲームオブジェクトを非表示にする
            info.SaveActiveGameObject();

            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
        }

        // シーンの追加を終了する
        public bool PopSceneSub()
        {
            if (sceneStacks.Count <= 0)
            {
                return false;
            }

            // １つ前のシーンの状態を復元する
            SceneInfo info = ListHelper.Pop(sceneStacks);
            // The previous scene's objects are restored before the added scene's root, found by
            // its recorded name, is destroyed.
            info.LoadActiveGameObject();

            // 今追加したシーンを削除する
            GameObject sub = GameObject.Find(info.nextSceneName);
            if (sub != null)
            {
                Object.Destroy(sub);
            }
            // 今までのシーンで保存してきたオブジェクっとを解放
            System.GC.Collect();
            return true;
        }
    }
}
