# Builds the stand-ins in stubs/ and runs the tests or the example on them under Mono.
.PHONY: test example
STUBS = stubs/kernel32.dll stubs/AxHook.dll stubs/AxHost.dll
RUN = LD_LIBRARY_PATH=$(CURDIR)/stubs LD_PRELOAD=$(CURDIR)/stubs/kernel32.dll

test: $(STUBS)
	$(RUN) dotnet test tests

example: $(STUBS)
	dotnet build example -v q -nologo
	$(RUN) mono example/bin/Debug/net48/example.exe $(ARGS)

stubs/%.dll: stubs/%.c
	gcc -shared -fPIC -Wl,-soname,$*.dll -o $@ $^

stubs/AxHost.dll: stubs/AxHost.c stubs/AxHost.ld
	gcc -shared -fPIC -fuse-ld=gold -Wl,-soname,AxHost.dll,-z,nodelete -o $@ $^
