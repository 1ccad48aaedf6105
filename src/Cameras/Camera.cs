#region Using Statements
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using AvatarBlockWar.PlayerProfiles;
#endregion

namespace Cameras
{
    /// <summary>
    /// Camera class
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// The camera to charakter height offsets
        /// </summary>
        public const float CAMERA_HEIGHT_OVER_FEETS = 50f;
        /// <summary>
        /// Zero keeps the camera at the player's position, giving a first-person view. A positive
        /// value would pull it back along the facing direction.
        /// </summary>
        public const float CAMERA_OFFSET = 0;
        public Matrix view;
        public Matrix projection;
        public Vector3 cameraPosition;
        public Vector3 cameraUp;

        /// <summary>
        /// Creates a new Camera
        /// </summary>
        /// <param name="playerPosition">position of player</param>
        /// <param name="PlayerDirection">direction player is facing</param>
        public Camera(Vector3 playerPosition, Vector3 PlayerDirection)
        {
            // The height offset is added only in Update, and view and projection stay unset until
            // Update runs.
            cameraPosition = playerPosition - (CAMERA_OFFSET * PlayerDirection);
            cameraUp = Vector3.Up;
        }

        /// <summary>
        /// Updates the camera.
        /// </summary>
        /// <param name="playerPosition">The position of the player in 3 dimensions.</param>
        /// <param name="playerDirection">direction the player is facing</param>
        /// <param name="cameraTarget">The direction when the camera looks.</param>
        /// <param name="viewPort">The view port for which the projection matrix is computed.</param>
        public void Update(Vector3 playerPosition, Vector3 playerDirection, Vector3 cameraTarget, Viewport viewPort)
        {
            cameraPosition = playerPosition - (CAMERA_OFFSET * playerDirection);
            // Raise the eye 50 units above the feet.
            cameraPosition.Y += CAMERA_HEIGHT_OVER_FEETS;

            // cameraTarget is a direction, not a point. A zero vector normalizes to NaN and breaks
            // the view matrix.
            cameraTarget.Normalize();
            view = Matrix.CreateLookAt(cameraPosition, cameraPosition + cameraTarget, cameraUp);
            // The aspect ratio comes from the viewport; anything nearer than 1 or farther than
            // 1000 units is clipped.
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, viewPort.Width / (float)viewPort.Height, 1f, 1000f);
        }
        /// <summary>
        /// Vertical field of view; a change takes effect on the next Update.
        /// </summary>
        public float fieldOfView = MathHelper.ToRadians(60);
    }
}
