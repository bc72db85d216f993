class EtcUnitPlaceholder { static void Main() {} }
