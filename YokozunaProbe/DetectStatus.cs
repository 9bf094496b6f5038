namespace YokozunaProbe
{
    /// <summary>
    /// Checks that a series of luminance samples follows the expected black/white blink. Each
    /// sample shifts one bit into two 32-bit histories.
    /// </summary>
    internal class DetectStatus
    {
        /// <summary>
        /// The detect status black
        /// </summary>
        public bool black;

    	/// <summary>
    	/// Bit history of the samples, newest in bit 0. A bit is 1 where the sample was below the
    	/// threshold, meaning dark.
    	/// </summary>
    	private int bitY = 0;

        /// <summary>
        /// The bit valid
        /// </summary>
        private int bitValid = 0;


        /// <summary>
        /// The pattern deteced
        /// </summary>
        private bool patternDetected = false;

        /// <summary>
        /// The threshold
        /// </summary>
        private const float threshold = 30.0F;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectStatus" /> class.
        /// </summary>
        public DetectStatus()
        {
            this.init();
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public void init()
        {
            bitY = 0;
            bitValid = 0;
            // Goes through the detected setter, so the latched result is cleared together with the
            // histories.
            detected = false;
            black = true;
        }

        /// <summary>
        /// Blinks this instance.
        /// </summary>
        public void blink()
        {
            // Flips the expected colour for the next sample. Call it once per displayed frame so
            // that set() receives the matching flag.
            black = !black;
        }

        /// <summary>
        /// Sets the specified val.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="black">if set to <c>true</c> [black].</param>
        public void set(float val, bool black)
        {
            bitY <<= 1;
            bitValid <<= 1;

            // Luminance below 30 counts as black; a sample of exactly 30 counts as white.
            if (val < threshold)
            {
                if (black)
                {
                    bitValid |= 1;
                }
                bitY |= 1;
            }
            else
            {
                if (!black)
                {
                    bitValid |= 1;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DetectStatus" /> is detected.
        /// </summary>
        /// <value><c>true</c> if detected; otherwise, <c>false</c>.</value>
        public bool detected
        {
            get
            {
                // Once latched, the result stays true until init() or the setter clears it; later
                // samples cannot undo it.
                if (!patternDetected)
                {
                    // The last four samples must all match the expected colour.
                    int b = (bitValid & 15);
                    if (b == 15)
                    {
                        int y = (bitY & 15);
                        // 10 is binary 1010: dark, light, dark, light from oldest to newest. The
                        // pattern therefore ends on a white sample.
                        if (y == 10)
                        {
                            patternDetected = true;
                        }
                    }
                }
                return this.patternDetected;
            }
            set
            {
                this.patternDetected = value;
            }
        }
    }
}
