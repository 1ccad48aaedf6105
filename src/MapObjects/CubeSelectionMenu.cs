/*
 * Shows and drives the in-game block picker: a four-slot quick bar whose selected slot sets the
 * block type to place, and an optional large grid of all block types that can put its chosen type
 * into the current slot. HandleMenuInput runs each frame with the current and previous keyboard
 * and gamepad states, moving cursors and changing IDs held in the public fields. DrawMenus then
 * reads the same fields to draw both menus with textures from CubeQuadManager.cubeTypes and
 * cubeEngine.cubeTextureMap. Block IDs index CubeQuadManager.cubeTypes directly, and the grid
 * starts at ID 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CubeEngines;

namespace AvatarBlockWar.MapObjects
{
    public class CubeSelectionMenu
    {
        
        //Das kleine Menü:
        public byte[] blockSelectionMenu = new byte[] { 2, 3, 4, 5 };
        public Vector3 selectedBlock = Vector3.Zero;
        /// <summary>
        /// Index of the active quick-bar slot, kept between 0 and 3 by the up and down handlers.
        /// </summary>
        public byte selectionPosition = 0;
        /// <summary>
        /// Holds blockSelectionMenu[selectionPosition]; it starts at 2 to match slot 0 and is
        /// reassigned whenever the slot or its content changes.
        /// </summary>
        public byte selectedBlockType = 2;
        private const byte NUMBER_OF_BLOCKS_PER_ROW = 5;
        private const byte NUMBER_OF_BLOCK_ROWS = 3;

        //Big cube menu:
        public bool isBigCubeMenuVisible = false;
        /// <summary>
        /// Grid cursor: element 0 is the column (0 to 4), element 1 is the absolute row in the
        /// whole grid, not the row on screen.
        /// </summary>
        private byte[] selectionBigCubeMenu = new byte[] { 0, 0 };

        Texture2D backgroundTexture;
        Texture2D selectionTexture;

        /// <summary>
        /// Loads both menu textures at once, so the ContentManager must be ready when the menu is
        /// built.
        /// </summary>
        public CubeSelectionMenu(ContentManager content)
        {
            backgroundTexture = content.Load<Texture2D>("MenuTextures/gradient");
            selectionTexture = content.Load<Texture2D>("MenuTextures/selectionRectangle");
        }

        /// <summary>
        /// Each action fires only on the frame its key, button or stick first crosses its
        /// threshold, so previous states must come from the frame before. The B toggle is checked
        /// before the grid input, so grid moves also count on the frame the grid opens.
        /// </summary>
        public void HandleMenuInput(KeyboardState currentKeyState, KeyboardState previousKeyState, GamePadState currentPadState, GamePadState previousPadState, CubeQuadManager cubeEngine)
        {
            //DRüber- ("Hoch")
            if ((currentPadState.IsButtonDown(Buttons.DPadUp) && previousPadState.IsButtonUp(Buttons.DPadUp) || (currentKeyState.IsKeyDown(Keys.Up) && previousKeyState.IsKeyUp(Keys.Up))))
            {
                // Slots only move when not already at the edge, and selectedBlockType is reread
                // from the new slot.
                if (selectionPosition > 0)
                {
                    selectionPosition -= 1;
                    selectedBlockType = blockSelectionMenu[selectionPosition];
                }
            }

            //Drunter- ("Runter")
            if ((currentPadState.IsButtonDown(Buttons.DPadDown) && previousPadState.IsButtonUp(Buttons.DPadDown) || (currentKeyState.IsKeyDown(Keys.Down) && previousKeyState.IsKeyUp(Keys.Down))))
            {
                // The upper bound 3 is the last index of the four-slot bar.
                if (selectionPosition < 3)
                {
                    selectionPosition += 1;
                    selectedBlockType = blockSelectionMenu[selectionPosition];
                }
            }

            //<- Cube Menu öffnen ->
            if ((currentPadState.IsButtonDown(Buttons.B) && previousPadState.IsButtonUp(Buttons.B) || (currentKeyState.IsKeyDown(Keys.B) && previousKeyState.IsKeyUp(Keys.B))))
            {
                // Pressing B flips the grid between shown and hidden; nothing else closes it.
                if (isBigCubeMenuVisible == false)
                    isBigCubeMenuVisible = true;
                else
                    isBigCubeMenuVisible = false;
            }


            //<- Hier Logik für Big Cube Menu- Input ->
            if (isBigCubeMenuVisible == true)
            {
                //Umbelegsaufforderungs- Im Big Cube Menu drüer reingehen ("Hoch"): 
                if ((currentPadState.ThumbSticks.Left.Y > 0.25f && previousPadState.ThumbSticks.Left.Y < 0.25f) || (currentKeyState.IsKeyDown(Keys.W) && previousKeyState.IsKeyUp(Keys.W)))
                    if (selectionBigCubeMenu[1] > 0)
                        selectionBigCubeMenu[1] -= 1;

                //Umbelegsaufforderungs- Im Big Cube Menu reinlinksgehen ("Links"): 
                if ((currentPadState.ThumbSticks.Left.X < -0.25f && previousPadState.ThumbSticks.Left.X > -0.25f) || (currentKeyState.IsKeyDown(Keys.A) && previousKeyState.IsKeyUp(Keys.A)))
                    if (selectionBigCubeMenu[0] > 0)
                        selectionBigCubeMenu[0] -= 1;

                //Umbelegsaufforderungs- Im Big Cube Menu reinrechtsgehen ("Wechts"): 
                if ((currentPadState.ThumbSticks.Left.X > 0.25f && previousPadState.ThumbSticks.Left.X < 0.25f) || (currentKeyState.IsKeyDown(Keys.D) && previousKeyState.IsKeyUp(Keys.D)))
                    if (selectionBigCubeMenu[0] < 4)
                        selectionBigCubeMenu[0] += 1;

                //Umbelegsaufforderungs- Im Big Cube Menu runter ("Runter"): 
                if ((currentPadState.ThumbSticks.Left.Y < -0.25f && previousPadState.ThumbSticks.Left.Y > -0.25f) || (currentKeyState.IsKeyDown(Keys.S) && previousKeyState.IsKeyUp(Keys.S)))
                {
                    // Counts only full rows of five: with 17 cube types, 17 / 5 = 3 gives a last
                    // row of 2; fewer than five types gives row 0.
                    int lastGridRow = CubeQuadManager.cubeTypes.Length / NUMBER_OF_BLOCKS_PER_ROW > 0 ? CubeQuadManager.cubeTypes.Length / NUMBER_OF_BLOCKS_PER_ROW -1 : 0;
                    if (selectionBigCubeMenu[1] < lastGridRow)
                        selectionBigCubeMenu[1] += 1;
                }

                //Aktualisieren
                if (currentPadState.IsButtonDown(Buttons.A) && previousPadState.IsButtonUp(Buttons.A) || (currentKeyState.IsKeyDown(Keys.M) && previousKeyState.IsKeyUp(Keys.M)))
                {
                    // Turns the grid cell into a block ID, skipping IDs 0 and 1; row 1, column 3
                    // gives 1 * 5 + 3 + 2 = 10. The ID replaces the active slot's content and
                    // becomes the type to place.
                    byte selectedID = (byte)(selectionBigCubeMenu[1] * NUMBER_OF_BLOCKS_PER_ROW + selectionBigCubeMenu[0] + 2);
                    blockSelectionMenu[selectionPosition] = selectedID; selectedBlockType = selectedID;
                }
            }
        }

        /// <summary>
        /// Expects spriteBatch to be between Begin and End.
        /// </summary>
        public void DrawMenus(SpriteBatch spriteBatch, SpriteFont font, CubeQuadManager cubeEngine)
        {
            //<- Rechteck Relevante Variablen für Auswahlmenü ->
            //Reset/Registrierung der Startposition des Rechtecks zum Ziechen:
            byte cubeWidthHeight = 64;
            byte cubeSpace = 1; //Ränder
            int rectangleX = 129; // links-unten Anfang
            // Works out to 136; each slot is drawn one step (65 px) below rectangleY, so the four
            // slots land at y 201, 266, 331 and 396.
            int rectangleY = 200 + cubeSpace - cubeWidthHeight - cubeSpace; // links-unten Anfang ... Mit Ränder -cubeSpace

            //<- Zeichnet kleines Zubī- Auswahl- Menü mit z.Z. 4 Blöcken ->
            for (int i = 0; i < blockSelectionMenu.Length; i++)
            {
                //Erst raus:
                spriteBatch.Draw(cubeEngine.cubeTextureMap, new Rectangle(rectangleX, //links-unten Anfang
                         rectangleY + (cubeWidthHeight + cubeSpace), cubeWidthHeight, cubeWidthHeight),

                        new Rectangle((int)(CubeQuadManager.cubeTypes[blockSelectionMenu[i]].cubeTextureOffset[0].X * 4096),
                        (int)(CubeQuadManager.cubeTypes[blockSelectionMenu[i]].cubeTextureOffset[0].Y * 4096),
                        128, 128),
                        Color.White);

                //Dann rein:
                rectangleY += cubeSpace + cubeWidthHeight;
            }

            //Jeztz Fenster um das gerade ausgewählte herumzeichnen:
            rectangleY = 199 + (65 * selectionPosition);
            // Frames the active slot at the same 65 px step as the slots, 66 px square around the
            // 64 px icon.
            spriteBatch.Draw(selectionTexture, new Rectangle(128, rectangleY, 66, 66), Color.White);


            //<- gif mit größerer Auswahl an Zubi- Blöcken ->
            if (isBigCubeMenuVisible == true)
            {
                //Rechteck um die einzelnen Blöcke:
                spriteBatch.Draw(backgroundTexture, new Rectangle(252, 72, 800, 550), Color.White);

                //->Anzeige der eisluhen Blöcke zX. 15 Stk. ->
                //Reset/Registrierung der Startposition des Rechtecks zum Ziechen:
                int xPos = 276;
                int yPos = 108;

                //Für anzeige von oben links begonnen die einzelnen Rechtecken zu ziechen:
                int xBlock = 0;
                // First grid row on screen: three rows are visible, and once the cursor row passes
                // 2 the view scrolls so the cursor stays on the bottom row.
                int yBlockMaxMin = selectionBigCubeMenu[1] - 2;

                if (yBlockMaxMin < 0)
                    yBlockMaxMin = 0;

                // With cursor row 4 the first visible row is 2, so drawing covers IDs 12 up to 27,
                // clamped below to the cubeTypes length.
                int iBeginBlock = yBlockMaxMin * NUMBER_OF_BLOCKS_PER_ROW + 2;
                int iEndBlock = iBeginBlock + NUMBER_OF_BLOCKS_PER_ROW * NUMBER_OF_BLOCK_ROWS;

                if (iEndBlock > CubeQuadManager.cubeTypes.Length)
                    iEndBlock = CubeQuadManager.cubeTypes.Length;

                // Each entry's texture offset is multiplied by 4096 to get a 128 px source square
                // in cubeTextureMap. Its name is drawn 25 px above the icon.
                for (int i = iBeginBlock; i < iEndBlock; i++)
                {
                    //Namen der Blöcke schrieben
                    spriteBatch.DrawString(font, CubeQuadManager.cubeTypes[i].cubeName,
                    new Vector2(xPos, yPos),
                    Color.White, 0, new Vector2(), 0.8f, SpriteEffects.None, 0);

                    //Blöcke tatsächlich anzeigen:
                    spriteBatch.Draw(cubeEngine.cubeTextureMap, new Rectangle(xPos, yPos + 25, 128, 128),
                        new Rectangle((int)(CubeQuadManager.cubeTypes[i].cubeTextureOffset[0].X * 4096),
                        (int)(CubeQuadManager.cubeTypes[i].cubeTextureOffset[0].Y * 4096),
                        128, 128),
                        Color.White);

                    //1...2...3...4...
                    xBlock += 1;
                    // Cells are 156 px apart across and 160 px apart down. After the fifth cell,
                    // xPos returns to the left edge and a new row starts.
                    xPos += 156;

                    //...5!
                    if (xBlock == NUMBER_OF_BLOCKS_PER_ROW)
                    {
                        xBlock = 0;
                        xPos = 276;
                        yPos += 160;
                    }
                }

                //<- Eigentliche Auswahl Rechtecksanzeige ->
                //Reset/Registrierung der Startposition des Rechtecks zum Ziechen:
                if (selectionBigCubeMenu[1] <= 2)
                    yBlockMaxMin = selectionBigCubeMenu[1];
                else
                    yBlockMaxMin = 2;

                // The frame's visible row is the cursor row capped at 2, matching the scrolling
                // above. The offsets 274 and 131 put the frame 2 px up and left of the icon.
                xPos = 274 + 156 * selectionBigCubeMenu[0];
                yPos = 131 + 160 * yBlockMaxMin;
                spriteBatch.Draw(selectionTexture, new Rectangle(xPos, yPos, 130, 130), Color.White);
            }
        }
    }
}
