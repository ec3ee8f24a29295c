namespace Valrarix.Devices.Components
{
    internal enum Cmd : byte {
        ///	Our first command: Reading a register. Result is returned in result data.
        FirmwareVersion = 0,

        ///	Read the temperature of Led 1 and 2. Result is returned in result data.
        Led1Led2ReadTemperature,

        /// Read the temperature of Led 3 and environment. Result is returned in result data.
        Led3EnvReadTemperature,

        ///	Read the intensity for both Leds. Result is returned in result data.
        AllReadLedIntensity,

        ///	Read register. Result is returned in result data.
        Led1Led2ReadDac,

        /// Read register. Result is returned in result data.
        Led3Readdac,

        /// Read select LEDs register. Result is returned in result data.
        LedReadSelect = 0x08,

        /// Read of value that enables driver state to be set via control port.
        Led1To3ReadEnableDriver,

        /// Read data from EEPROM. Data (2 bytes) is returned in result data. D0=lsb, D1=msb.
        EepromRead = 0x0f,

	    /** Current CIE1931_Y of 100% LED 1. D0 = Y                 
	        The value of this register is always inverse proportional to the intensity output 
	        (Y). Therefore, where LEDs are operating at less than 100% Y intensity, 
	        these values will be logarithmically proportional to Y.*/
        Led1ReadManufacturerTolerance,
	
	    // Current CIE1931_Y of 100% LED 2. D0 = Y
        Led2ReadManufacturerTolerance,
	
	    // Current CIE1931_Y of 100% LED 3. D0 = Y
        Led3ReadManufacturerTolerance,
	
	    //Temperature drift of LED 1 @25 degreesC. D0 = lsb, D1 = msb
        Led1ReadTemperatureDrift,
	
	    // Temperature drift of LED 2 @25 degreesC. D0 = lsb, D1 = msb
        Led2ReadTemperatureDrift,
	
	    // Temperature drift of LED 3 @25 degreesC. D0 = lsb, D1 = msb
        Led3ReadTemperatureDrift,

	    /// <summary>
	    /// Command for setting the Light intensity.               
	    /// D0..1 - 16 bit value.
	    /// D0 = LSB
	    /// D1 = MSB                                  
	    /// The level is linear PWM where value 0 is 0% intensity and 65535 is 100%. 
        /// As no calibration is performed the output at 100 % will be at an unknown CIE1931_Y level 
        /// up to approximately 60% of maximum output.
        /// Because the LED has non linear output during operation, CIE1931_Y 
        /// intensity values may not be useful for dimming control.
        /// In this case it is better to use the "PWM Write Intensity" command
        /// <seealso cref="Cmd.PwmWriteIntensity"/> which allows for direct control
        /// of the LED drive current in a linear manner.
	    /// </summary>
        AllWriteLedIntensity = 0x80 + Cmd.AllReadLedIntensity,
	
        /// <summary> 
        /// Only D0
        /// Command to write CIE 1931_Y to LED1 based on the digital drive level.                 
        /// The level is linear PWM where value 0 is 0% intensity and 65535 is 100%.
        /// As no calibration is performed the output at 100 % will be at an unknown CIE1931_Y level 
        /// up to approximately 60% of maximum output
        /// </summary>
        Led1WriteIntensity = 0x80 + Cmd.Led1Led2ReadDac,

        /// <summary>
        /// D0 = lsb, D1 = msb 
        /// Command to write CIE 1931_Y to Led2 based on the digital drive level.                 
        /// The level is linear PWM where value 0 is 0% intensity and 65535 is 100%.  
        ///  As no calibration is performed the output at 100 % will be at an unknown CIE1931_Y level 
        ///  up to approximately 60% of maximum output 
        /// </summary>
	    Led2WriteIntensity = 0x80 + Cmd.Led3Readdac,
		
	    /// <summary>
        /// D0 = lsb, D1 = msb.
        /// Command to write CIE 1931_Y to Led3 based on the digital drive level.                 
        /// The level is linear PWM where value 0 is 0% intensity and 65535 is 100%. As no calibration is performed the output at 100 % will be at an unknown CIE1931_Y level up to approximately 60% of maximum output.
	    /// </summary>
	    Led3WriteIntensity = 0x80 + Cmd.Led3Readdac + 1,

	    ///  <summary>
	    /// PWM control, direct linear intensity control                  
        ///  D0 = LED1/2/3 PWM dim level,                In Hex code:
        ///         0 = OFF                              0x00 
        ///        51 = 20% dim                          0x33
        ///       114 = 40% dim                          0x72
        ///       178 = 60% dim                          0xB2
        ///       242 = 80% dim                          0xF2
        ///       255 = FULL intensity                   0xFF
        ///  D1 = Timer source and prescaler settings.   0x0B (default) 
        ///  D2 = Timer 0 or 1 resolution (TOP value ).  0x00 (default) 
        ///  D3 = Timer Divider                          0xFF (default)
	    /// </summary>
	    PwmWriteIntensity = 0x80 + Cmd.Led1Led2ReadDac + 3,

        /// <summary>
        /// Just D0. Write to select LEDs register. Only required when 
        /// calling "Write LED Intensity" commands. 
        /// D0 = LED select map bits 0:2 (bit 0 = LED1, bit 1 = LED2, bit 2 = LED3)
        /// Wich LED is selected is performed with 0x80 | actual command and LEDSelectMap
        /// </summary>
	    LedWriteSelect = 0x80 + Cmd.LedReadSelect,

        /// <summary>
        /// Only for test: Write value that enables driver state to be set via control port.
        /// D0_LSB = Write data (low 8 bits) .DO = " 1100100" = PWM_DISABLE_REG ( 0x1)  "Sinking"
        /// D1_MSB = Not used
        /// Only the lower 6 bits of data written (ignoring the LSB). This bits 1:5 of this data 
        /// section are assigned for bit status assignment for 18 different control processes 
        /// (i.e. between FW, DSP, S/W GUI). If bit is set to “1” value is set via control port, 
        /// if bit is “0” the value is set by internal register value.For example PWM_DISABLE_REG = 
        /// 0x1 so a write data value of “1100100” would enable the PWM control port and also set 
        /// the PWM_DISABLE_REG to “sinking” state. A write data value of 1100101 would then enable 
        /// PWM control port and also put “PWM_DISABLE_REG” in sourcing state.        
        /// </summary>
	    Led1To3WriteEnableDriver = 0x80 + Cmd.Led1To3ReadEnableDriver,

	    ///  Write data to EEPROM memory. Data = 2 bytes                     
	    // D0 = lsb, D1 = msb
	    EepromWrite = 0x80 + Cmd.EepromRead,

	    ///  Current CIE1931_Y of 100% LED 1. D0 = Y                 
	    ///  The value of this register is always inverse proportional to the intensity output 
        ///  (Y). Therefore, where LEDs are operating at less than 100% Y intensity, 
        ///  these values will be logarithmically proportional to Y.
	    Led1WriteManufacturerTolerance = 0x80 + Cmd.Led1ReadManufacturerTolerance,
	
	    // Current CIE1931_Y of 100% LED 2. D0 = Y
	    Led2WriteManufacturerTolerance,
	
	    // Current CIE1931_Y of 100% LED 3. D0 = Y
	    Led3WriteManufacturerTolerance,
	
	    // Temperature drift of LED 1 @25 degreesC. D0 = lsb, D1 = msb
	    Led1WriteTemperatureDrift,
	
	    // Temperature drift of LED 2 @25 degreesC. D0 = lsb, D1 = msb
	    Led2WriteTemperatureDrift,
	
	    // Temperature drift of LED 3 @25 degreesC. D0 = lsb, D1 = msb
	    Led3WriteTemperatureDrift,

	    // LED driver EPROM write enable
	    EpromEnableWrite = 0x80 + Cmd.LedReadSelect + 0x37,

	    // The four unlock bytes (D0..D3) that follow EpromEnableWrite.
	    EepromUnlockByte0 = 0x12,
	    EepromUnlockByte1 = 0x34,
	    EepromUnlockByte2 = 0x56,
	    EepromUnlockByte3 = 0x78,

	    // Selects who drives the LEDs: D3 = Mode.Software or Mode.Hardware.
	    LedControlMode = 0x8A
    }

    /// <summary>
    /// The LED control modes sent with Cmd.LedControlMode.
    /// </summary>
    internal enum Mode : byte {
        Software = 0,
        Hardware = 1
    }
}
