/*
 * Reads the capture camera's target RenderTexture back to the CPU, then either returns it as a new
 * Texture2D or writes it to a PNG file. Both public methods go through GetRenderTexturePixels,
 * which makes the RenderTexture active for ReadPixels and then restores the previous active one.
 */
using GameSystem.Pattern;
using System.IO;
using UnityEngine;

namespace GameSystem.Camera
{
    public class ScreenCaputureCamera : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Camera captureCamera;

        /// <summary>
        /// The caller receives a new texture on each call; Apply uploads the read pixels so the
        /// texture can be drawn.
        /// </summary>
        public Texture2D Caputure()
        {
            RenderTexture renderTexture = this.captureCamera.targetTexture;
            Texture2D textrue2D = ScreenCaputureCamera.GetRenderTexturePixels(renderTexture);
            textrue2D.Apply();
            return textrue2D;
        }

        public void Caputure(string destinationPath)
        {
            RenderTexture renderTexture = this.captureCamera.targetTexture;
            Texture2D textrue2D = ScreenCaputureCamera.GetRenderTexturePixels(renderTexture);
            // The PNG is encoded from the CPU-side pixels, so no Apply is needed, and the
            // temporary texture is destroyed before the file is written.
            byte[] bytes = textrue2D.EncodeToPNG();
            UnityEngine.Object.Destroy(textrue2D);
            // ファイル出力
            File.WriteAllBytes(destinationPath, bytes);
        }

        private static Texture2D GetRenderTexturePixels(RenderTexture renderTexture)
        {
            RenderTexture active = RenderTexture.active;
            // ReadPixels reads from RenderTexture.active, so the target is swapped in here and the
            // previous one is put back afterwards.
            RenderTexture.active = renderTexture;
            Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height);
            texture2D.ReadPixels(new Rect(0f, 0f, (float)texture2D.width, (float)texture2D.height), 0, 0);
            RenderTexture.active = active;
            return texture2D;
        }
    }
}
