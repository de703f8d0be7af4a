// Stand-ins for outside types that Module1 uses only behind pointers: JNIEnv_ and _jobject from
// the Java Native Interface's jni.h, and _EXCEPTION_POINTERS from the Windows headers. They have
// no members: nothing here reads through them.
internal struct JNIEnv_
{
}

internal struct _jobject
{
}

internal struct _EXCEPTION_POINTERS
{
}
