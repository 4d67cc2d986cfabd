/*
 * Holds the settings for one visual theme: colours, a palette, texture names for the sky and cloud
 * layers, and feature switches. The constructor sets the only non-default values, so unset bools
 * start false and AmbientColor starts as the default Color.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DoP.Render
{
	public class Theme
	{

        public Color AmbientColor {get; set;}
        
        public Color FailColor {get; set;}
        
        public List<string> PaletteNames {get; set;}
        public List<Color> LowPaletteColors {get; set;}
        public string SkyTextureName { get; set; }
        public string CloudLayer1TextureName { get; set; }
        public string CloudLayer2TextureName { get; set; }
        public string SkyGridTextureName { get; set; }

        public bool Cubicles { get; set; }
        public bool Meteors { get; set; }
        public bool HeatHaze { get; set; }
        public bool Glitching { get; set; }
        public bool ChristmasEdge { get; set; }

        public float CameraOverdraw { get; set; }

        public bool PuzzleModeView { get; set; }
        public float SkyGridOpacity { get; set; }


        public Theme()
		{
            FailColor = Color.Firebrick;
            PaletteNames = new List<string>();
            CameraOverdraw = 0.97f;
            SkyGridOpacity = 0.5f;
            
            // The low palette starts with a single entry, red, so it is non-empty by default.
            LowPaletteColors = new List<Color> { Color.Red };
        }
    }
}
