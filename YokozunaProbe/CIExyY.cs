using System;

namespace YokozunaProbe
{
    /// <summary>
    /// CIE-xyLuminance.
    /// </summary>
    public class CIExyY
    {
        /// <summary>
        /// The x4
        /// </summary>
        private int _x4;

        /// <summary>
        /// The y4
        /// </summary>
        private int _y4;

        /// <summary>
        /// The l
        /// </summary>
        private float _Y;

        /// <summary>
        /// The err value
        /// </summary>
        private const int ERR_VAL = -100;

        /// <summary>
        /// Initializes a new instance of the <see cref="CIExyY" /> class.
        /// </summary>
        public CIExyY()
        {
            // Defaults are x = 0.3130, y = 0.3290 (stored ×10000 in _x4/_y4) and Y = 100.
            this._x4 = 3130;
            this._y4 = 3290;
            this._Y = 100;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CIExyY" /> class.
        /// </summary>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        public CIExyY(bool isError)
        {
            // Error sentinel: x and y read back as -100.0, outside 0..1, so IsValid() is false for
            // any instance built this way whatever the flag says.
            this._x4 = -1000000;
            this._y4 = -1000000;
            this._Y = ERR_VAL;
        }


        /// <summary>
        /// Determines whether the specified x is valid.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns><c>true</c> if the specified x is valid; otherwise, <c>false</c>.</returns>
        private bool IsValid(float x)
        {
            return x >= 0 && x <= 1;
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // Valid means both chromaticities lie in the closed range 0..1 and luminance is not
            // negative; the error constructor fails all three.
            return IsValid(this.x) && IsValid(this.y) && this._Y >= 0;
        }


        /// <summary>
        /// Diffs the specified a.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>System.Int32.</returns>
        private int diff(int a, int b)
        {
            int diff = a - b;
            return (diff < 0 ? -diff : diff);
        }


        /// <summary>
        /// Gets or sets the x4.
        /// </summary>
        /// <value>The x4.</value>
        public int x4
        {
            get
            {
                return this._x4;
            }
            set
            {
                this._x4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the y4.
        /// </summary>
        /// <value>The y4.</value>
        public int y4
        {
            get
            {
                return this._y4;
            }
            set
            {
                this._y4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the x3.
        /// </summary>
        /// <value>The x3.</value>
        public int x3
        {
            get
            {
                // Rounds the four-digit value to three digits, half up for non-negative values:
                // 3135 gives 314, 3134 gives 313. Negative values truncate toward zero instead.
                return (this._x4 + 5) / 10;
            }
            set
            {
                // Scales back to four digits, so the last digit is always 0 after a set through
                // this property: 313 stores 3130.
                this._x4 = value * 10;
            }
        }

        /// <summary>
        /// Gets or sets the y3.
        /// </summary>
        /// <value>The y3.</value>
        public int y3
        {
            get
            {
                return (this._y4 + 5) / 10;
            }
            set
            {
                this._y4 = value * 10;
            }
        }

        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        public float x
        {
            get
            {
                // The int is the master copy, so x reads back quantised to 0.0001.
                return (float)(this._x4 / 10000.0);
            }
            set
            {
                // Adding 0.5 before the int cast rounds half up only for non-negative input;
                // 0.31305 stores 3131 but -0.5 stores -4999 because the cast truncates toward
                // zero.
                this._x4 = (int)(value * 10000.0 + 0.5);
            }
        }

        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        public float y
        {
            get
            {
                return (float)(this._y4 / 10000.0);
            }
            set
            {
                this._y4 = (int)(value * 10000.0 + 0.5);
            }
        }


        /// <summary>
        /// Gets or sets the Y.
        /// </summary>
        /// <value>The Y.</value>
        public float Y
        {
            get
            {
                return this._Y;
            }
            set
            {
                this._Y = value;
            }

        }

        /// <summary>
        /// Gets the write Y.
        /// </summary>
        /// <value>The write Y.</value>
        public float writeY
        {
           get
            {
                // Rounds luminance to one decimal place: 12.34 gives 123 then 12.3, and 12.35
                // gives 12.4. This holds for non-negative Y only.
                int Ys = (int)(this._Y * 10 + 0.5);
                return Ys / 10.0f;
            }
        }

        /// <summary>
        /// Convert XYZ to XyY
        /// </summary>
        /// <param name="X">The x.</param>
        /// <param name="Y">The y.</param>
        /// <param name="Z">The z.</param>
        /// <returns>YokozunaProbe.CIExyY.</returns>
        public CIExyY convertXYZToxyY(float X, float Y, float Z)
        {
            // Does not read or change this instance; it returns a new one.
            CIExyY xyY = new CIExyY();
            // x = X/(X+Y+Z) and y = Y/(X+Y+Z). For example X=95, Y=100, Z=105 gives a sum of 300,
            // x4 = 3167 and y4 = 3333.
            float val = X + Y + Z;
            // A zero sum would divide by zero, so all-zero input yields x = y = Y = 0, which still
            // passes IsValid().
            if (0 != val)
            {
                xyY.x4 = (int)(X / val * 10000 + 0.5);
                xyY.y4 = (int)(Y / val * 10000 + 0.5);
                xyY.Y = Y;
            }
            else
            {
                xyY.x = 0;
                xyY.y = 0;
                xyY.Y = 0;
            }
            return xyY;
        }
    }
}
