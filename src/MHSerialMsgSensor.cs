// 센서 보드가 알려 준 값. nDevVer 는 "Q\n" 에 대한 보드의 대답({"DEV":"n"})이다.
public static class MHSerialMsgSensor
{
    public static int nDevVer = 0;
    public static float temp = 0f;
}
