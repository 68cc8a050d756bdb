/*
 * Measures the average frame rate for each listed material in turn by putting it on a test plane,
 * then saves the results as JSON. TestAllMaterials waits on TestMaterial for each material and
 * writes the collected records afterwards. Meanwhile, OnGUI shows the current and average readings
 * held in fields those coroutines update.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;
using System.IO;

public class ShaderBenchmarkTool : MonoBehaviour
{
    [SerializeField]private Material[] materialsToTest;
    [SerializeField]private MeshRenderer testPlane;
    [SerializeField]private float testTime = 10f;
    private GUIStyle debugStyle;
    private List<ShaderBenchmarkData> datas = new List<ShaderBenchmarkData>();

    private float fps;
    private int count;
    private float sum;
    private float averageFps;
    private void Start()
    {
        debugStyle = new GUIStyle();
        debugStyle.fontSize = 30;
        debugStyle.fontStyle = FontStyle.Bold;
        StartCoroutine(TestAllMaterials());
    }

    IEnumerator TestAllMaterials()
    {
        datas.Clear();
       for(int i = 0; i < materialsToTest.Length; i++)
       {
            yield return TestMaterial(materialsToTest[i]);
       }
        // Written to the persistent data path and overwritten each run, with one pretty-printed
        // JSON object per material.
        var sw = new StreamWriter(Application.persistentDataPath + "/ShaderBenchmarkResult.txt", false);
        foreach (ShaderBenchmarkData data in datas)
        {
            var json = JsonUtility.ToJson(data, true);
            sw.WriteLine(json);
        }
        sw.Close();
    }

    IEnumerator TestMaterial(Material mat)
    {
        bool test = true;
        float startTime = Time.time;
        GUI.depth = 2;
        testPlane.material = mat;

        while (test)
        {
            // Frame rate comes from the last unscaled frame time; samples of 60, 58 and 62 average
            // to 60.
            fps = 1 / Time.unscaledDeltaTime;
            yield return new WaitForSecondsRealtime(0.1f);
            count++;
            sum += fps;
            averageFps = sum / count;
            // The duration check uses scaled game time, while sampling waits in real time.
            if (Time.time > startTime + testTime)
            {
                test = false;
                ShaderBenchmarkData data = new ShaderBenchmarkData();
                data.avgFPS = Mathf.RoundToInt(averageFps);
                data.matName = mat.name;
                datas.Add(data);

                // Clearing the accumulators makes the next material start its average from zero.
                averageFps = 0;
                count = 0;
                sum = 0;
            }
        }
        
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 100, 20), "FPS:" + Mathf.Round(fps).ToString(), debugStyle);
        GUI.Label(new Rect(10, 40, 100, 20), "AVG FPS:" + Mathf.Round(averageFps).ToString(), debugStyle);
    }

    [System.Serializable]
    class ShaderBenchmarkData
    {
        public int avgFPS;
        public string matName;
    }
}
