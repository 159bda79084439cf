# make test: builds the program, the stand-ins of stubs/ and the tests, and runs the tests.
# make run [PMC=file.pmc]: builds and starts the program under xvfb-run with the stand-ins.
# make appcast: serves stubs/appcast on 127.0.0.1:8731, the update check's address here.
APPCAST_URL ?= http://127.0.0.1:8731/appcast.xml
STUBS = $(CURDIR)/stubs
WITH_STUBS = MONO_IOMAP=all LD_LIBRARY_PATH="$(STUBS)" PATH="$(STUBS):$$PATH"
TEST_HOME = /tmp/preference-manager-test-home

build:
	gcc -shared -fPIC -O2 -Wall -Wl,-Ttext-segment=0x20000000 -o stubs/libUser32.so stubs/user32.c
	dotnet build tests/PreferenceManager.Tests -p:AppcastURL=$(APPCAST_URL)

test: build
	rm -rf $(TEST_HOME) && mkdir -p $(TEST_HOME)/Desktop
	HOME=$(TEST_HOME) $(WITH_STUBS) xvfb-run -a dotnet test --no-build tests/PreferenceManager.Tests

run: build
	$(WITH_STUBS) xvfb-run -a mono "PreferenceManager/bin/Debug/net48/Preference Manager.exe" $(if $(PMC),"$(PMC)")

appcast:
	python3 -m http.server 8731 --bind 127.0.0.1 --directory stubs/appcast

.PHONY: build test run appcast
