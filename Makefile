# Builds the stand-in host (stubs/), the library (src/), its tests and the example; see README.md.
PACKAGES = $(shell dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
XUNIT = stubs/host $(PACKAGES)xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll

stubs/host: stubs/host.c stubs/kinect.c stubs/console.c stubs/standin.h
	gcc -Wall -O2 -o $@ stubs/host.c stubs/kinect.c stubs/console.c $$(pkg-config --cflags --libs mono-2) -ldl -lm -lpthread -rdynamic

# The tests marked Sensor=off need a console whose sensor has not started: they run first, in a host of their own.
test: stubs/host
	dotnet build tests/Tests.csproj
	$(XUNIT) -trait Sensor=off
	$(XUNIT) -notrait Sensor=off

example: stubs/host
	dotnet build example/Example.csproj
	cd example && KINECT_SCENE=scene.txt ../stubs/host bin/Debug/net48/Example.exe

.PHONY: test example
